/*
 * Holds the shared state behind expression evaluation: variables in several scopes, a stack of
 * function frames (each with its own block stack), the functions and tests declared by parsed
 * scripts, a stack of target languages, a stack of SQL services, and log and output hooks. Scripts
 * are parsed once per script asset generation through a static cache, and their declarations come
 * back into this context through the IExpressionDeclarationCollector members. GetFunction and
 * GetTests load the matching script on demand. Variable reads search block frames, the top
 * function frame, globals, process-wide, until-sync and finally "fallback"-prefixed globals, in
 * that order. Writes choose a scope from an argument, a name prefix or an existing variable.
 */
namespace ALVITIA.Expressions
{
    using Crypto;
    using DatabaseSchema;
    using ALVITIA;
    using ALVITIA.Standard;
    using Logging;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;
    using System.Collections.Immutable;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;

    /// <summary>
    /// Derived classes supply service lookup, script loading, script name listing and child-context
    /// creation; everything else, including variable resolution and frame handling, lives here.
    /// </summary>
    public abstract class ExpressionContextBase : IExpressionContext, IExpressionDeclarationCollector
    {
        protected readonly Wrapper _wrapper;
        protected readonly ServerIdentifier _server_id;
        protected readonly ImmutableArray<string> _module_names;
        protected readonly ExpressionSource _caller;
        protected readonly FunctionStack _function_stack;

        /// <summary>
        /// Per-instance globals: the constructor seeds them with "fallback"-prefixed environment
        /// values, and GLOBAL, FALLBACK, Value and Variable scope writes land here too.
        /// </summary>
        protected readonly VariableBag<object> _global_variables = new VariableBag<object>( );
        protected readonly VariableBag<VariableFunction> _hiddenfunction_variables = new VariableBag<VariableFunction>( );
        /// <summary>
        /// Static, so every context in the process reads and writes the same bag for PROCESS,
        /// SESSION and STATIC scope.
        /// </summary>
        protected static readonly VariableBag<object> _process_variables = new VariableBag<object>( );
        /// <summary>
        /// Static holder read through GetValue with this context's wrapper; the factory lambda
        /// supplies a new empty bag, which backs UNTILSYNC and APC scope.
        /// </summary>
        protected static readonly Reference<VariableBag<object>> _untilsync_variables = Reference.Create( ( Wrapper w ) => new VariableBag<object>( ) );

        /// <summary>
        /// Guards the one-time read of the debug level from settings, so the setting of the first
        /// wrapper to build a context sets _debug_static for all later instances.
        /// </summary>
        protected static bool _is_initialized_static;
        protected static uint _debug_static;

        /// <summary>
        /// Per-instance debug level compared against each log call's importance; writing the
        /// variable "DEBUG" changes only this value, not _debug_static.
        /// </summary>
        protected uint _debug;
        protected bool _direct_logging_enabled = true;
        /// <summary>
        /// Nesting counter rather than a flag: each IncreaseAsync needs a matching DecreaseAsync,
        /// and IsAsync reports true while the count is non-zero.
        /// </summary>
        protected int _is_async;
        /// <summary>
        /// Pairs of script name and asset generation already parsed into this context;
        /// LoadScriptIfNotLoaded consults it, so a new generation makes every script count as not
        /// loaded again.
        /// </summary>
        private ImmutableHashSet<( ScriptName, long )> _loaded_scripts = ImmutableHashSet<( ScriptName, long )>.Empty;
        /// <summary>
        /// Static cache shared by all contexts, so the code of a given generation is parsed by one
        /// context and the result is pushed into each context that asks.
        /// </summary>
        private static readonly ExpressionScriptCache _script_cache = new ExpressionScriptCache( );
        /// <summary>
        /// Stays null until SetCallParameterValues is called.
        /// </summary>
        private ImmutableDictionary<int, object> _call_parameter_values;
        private Action<(string,string)>? _capture_output_print_line;
        private ImmutableDictionary<Identifier, ISetFunctionExpression> _functions = ImmutableDictionary<Identifier, ISetFunctionExpression>.Empty;
        private ImmutableDictionary<string, ITestExpression> _tests = ImmutableDictionary<string, ITestExpression>.Empty;
        /// <summary>
        /// Stack of target languages with the top at the end; PopTarget never removes the bottom
        /// entry.
        /// </summary>
        private ImmutableArray<ExpressionTargetLanguage> _stackTargetLanguage = ImmutableArray<ExpressionTargetLanguage>.Empty;
        private ImmutableArray<INonGenericBaseTableService> _sql_services = ImmutableArray<INonGenericBaseTableService>.Empty;
        private string? _sql_query_variable_name;
        /// <summary>
        /// Extra log sinks, called in the order added, for every AddLog call whatever the debug
        /// level.
        /// </summary>
        private ImmutableArray<Action<string, uint, Func<string>>> _log_handlers = ImmutableArray<Action<string, uint, Func<string>>>.Empty;

        protected ExpressionContextBase( Wrapper wrapper, ServerIdentifier server_id, IReadOnlyList<string>? module_names, ExpressionSource? caller )
        {
            _wrapper = wrapper;
            _server_id = server_id;
            // Module names are required because they are passed to the parser as the source
            // modules of every script.
            if( module_names == null )
            {
                throw new ArgumentNullException( nameof( module_names ) );
            }
            _module_names = module_names.ToImmutableArray( );
            _caller = caller ?? default;
            _function_stack = new FunctionStack( );

            // Only the first construction reads the setting; every later instance copies the
            // cached value into its own _debug.
            if( !_is_initialized_static )
            {
                _debug_static = (uint)wrapper.Settings( ).Get( ExpressionSettings.DebugLevel );
                _is_initialized_static = true;
            }
            _debug = _debug_static;

            var app_version_full = Platform.MSBuild.AppVersionName;
            var machine_name = Platform.HardwareDetails.MachineName;
            var machine_manufacturer = Platform.HardwareDetails.Manufacturer;
            var machine_model_code = Platform.HardwareDetails.ModelCode;
            var machine_model = Platform.HardwareDetails.ModelName;
            var abi_full = Platform.HardwareDetails.AbiFull;
            var abi_short = Platform.HardwareDetails.AbiShort;

            var timestamp_unix = UnixTimestamp.Now.UnixTimeSeconds;
            var language_code = wrapper.GetLanguage( );
            var current_user = wrapper.AuthenticationDetails.CurrentUser;

            var operatingsystem_type = Platform.OperatingSystemDetails.Type.ToString( );
            var operatingsystem_name = Platform.OperatingSystemDetails.Name;
            var operatingsystem_version = Platform.OperatingSystemDetails.Version;

            // Each value is stored under a "fallback" prefix so scripts can read it by its short
            // name: a lookup of "user" that finds nothing in any other scope resolves to
            // "fallbackuser".
            _global_variables.SetVariable( "fallbackapp_version_build", app_version_full );
            _global_variables.SetVariable( "fallbackmachine_name", machine_name );
            _global_variables.SetVariable( "fallbackmanufacturer", machine_manufacturer );
            _global_variables.SetVariable( "fallbackmodel_code", machine_model_code );
            _global_variables.SetVariable( "fallbackmodel_name", machine_model );
            _global_variables.SetVariable( "fallbackabi_short", abi_short );
            _global_variables.SetVariable( "fallbackabi_full", abi_full );
            _global_variables.SetVariable( "fallbackuser", current_user );
            _global_variables.SetVariable( "fallbacktimestamp", timestamp_unix );
            _global_variables.SetVariable( "fallbacklanguage", language_code );
            _global_variables.SetVariable( "fallbackwrapper", _wrapper );
            _global_variables.SetVariable( "fallbackoperatingsystem_type", operatingsystem_type );
            _global_variables.SetVariable( "fallbackoperatingsystem_name", operatingsystem_name );
            _global_variables.SetVariable( "fallbackoperatingsystem_version", operatingsystem_version );
            // A constant marker instead of a platform query, readable as "interpreter" through the
            // fallback lookup.
            _global_variables.SetVariable( "fallbackinterpreter", "APP" );
        }

        public Wrapper Wrapper => _wrapper;

        public ServerIdentifier ServerId => _server_id;

        public uint Debug => _debug;

        public bool DirectLoggingEnabled
        {
            get => _direct_logging_enabled;
            set => _direct_logging_enabled = value;
        }

        public ImmutableArray<string> ModuleNames => _module_names;
        public ExpressionSource Caller => _caller;

        protected void _parseAndRegisterScript( ScriptName script_name, string script_code )
        {
            // The asset generation goes into both the cache call and the loaded-scripts key, so
            // changing it forces a reparse and a reload.
            var generation = ExpressionHelper.ScriptAssetVersion;
            Log.Debug( $"Load script: '{script_name}' (generation: {generation})" );

            // The lambda parses the code with a fresh IndependentExpressionDeclarationCollector
            // bound to this context, using RowIdentifier.Zero as the source entity; the collector
            // it returns is then pushed into this context.
            _script_cache.GetOrCreate( generation, script_code, code =>
            {
                var decl = new IndependentExpressionDeclarationCollector( this );
                Log.Debug( $"Parse code of script '{script_name}' (generation: {generation}, bytes: {script_code.Length})" );
                try
                {
                    ExpressionParser.Parse( this, code, new ExpressionParserOptions()
                    {
                        DeclarationCollector = decl,
                        SourceModules = _module_names,
                        SourceEntityId = RowIdentifier.Zero,
                    } );
                }
                catch( Exception ex )
                {
                    // A parse failure is logged and swallowed, and the collector is still returned
                    // with whatever was collected before the exception, so a broken script yields
                    // a partial set of declarations rather than an error to the caller.
                    Log.Fatal( ex );
                }
                return decl;
            } ).PushInto( this );

            // Recorded after the push so LoadScriptIfNotLoaded can skip this script for the same
            // generation; overrides of _loadScript that do not go through this method never add an
            // entry here.
            _loaded_scripts = _loaded_scripts.Add( (script_name, generation) );
        }

        public abstract IService GetService( IExpressionContext context, string wrapper_name, string service_name );
        protected abstract void _loadScript( ScriptName script_name );
        public void LoadScript( ScriptName script_name ) => _loadScript( script_name: script_name );

        /// <summary>
        /// Skips loading only when _parseAndRegisterScript has already recorded this name with the
        /// current generation; any other case calls the derived _loadScript.
        /// </summary>
        public void LoadScriptIfNotLoaded( ScriptName script_name )
        {
            var generation = ExpressionHelper.ScriptAssetVersion;

            if( _loaded_scripts.Contains( (script_name, generation) ) )
            {
                return;
            }

            _loadScript( script_name: script_name );
        }

        protected abstract IEnumerable<ScriptName> _getScriptNames( );
        public IEnumerable<ScriptName> GetScriptNames( ) => _getScriptNames( );

        public abstract IExpressionContext CreateNewContext( ExpressionSource caller );

        /// <summary>
        /// Wraps a ready string in a lambda so both overloads share one path.
        /// </summary>
        public void AddLog( LogLevel level, uint importance, string s ) => AddLog( level, importance, () => s );

        public void AddLog( LogLevel level, uint importance, Func<string> s_func )
        {
            var level_str = level.ToString( );

            string? s = null;
            // The message factory runs only when something needs the text: a direct write here, or
            // a handler that asks for it. With _debug 3, an importance-4 message is not written
            // directly but handlers still receive it.
            if( _direct_logging_enabled && _debug >= importance )
            {
                s ??= s_func( );
                switch( level )
                {
                    // ERROR level is written through Log.Fatal; levels not listed in this switch
                    // are not written directly at all.
                    case LogLevel.ERROR: Log.Fatal( ExpressionHelper.FormatForDebugOutput( s ) ?? string.Empty ); break;
                    case LogLevel.WARNING: Log.Warning( ExpressionHelper.FormatForDebugOutput( s ) ?? string.Empty ); break;
                    case LogLevel.DEBUG: Log.Debug( ExpressionHelper.FormatForDebugOutput( s ) ?? string.Empty ); break;
                }
            }

            // Each handler gets a lambda that fills the shared local s on first call, so the
            // factory runs at most once per AddLog even when several handlers read the text.
            foreach( Action<string, uint, Func<string>>? h in _log_handlers )
            {
                h( level_str, importance, () => s ??= s_func( ) );
            }
        }

        /// <summary>
        /// Same filtering as AddLog, but the text is awaited before the first handler call instead
        /// of on demand, so it is built whenever at least one handler is registered; s ??= keeps it
        /// to one await per call.
        /// </summary>
        public async Task AddLogAsync( LogLevel level, uint importance, Func<Task<string>> s_func )
        {
            var level_str = level.ToString( );

            string? s = null;
            if( _direct_logging_enabled && _debug >= importance )
            {
                s ??= await s_func( );
                switch( level )
                {
                    case LogLevel.ERROR: Log.Fatal( ExpressionHelper.FormatForDebugOutput( s ) ?? string.Empty ); break;
                    case LogLevel.WARNING: Log.Warning( ExpressionHelper.FormatForDebugOutput( s ) ?? string.Empty ); break;
                    case LogLevel.DEBUG: Log.Debug( ExpressionHelper.FormatForDebugOutput( s ) ?? string.Empty ); break;
                }
            }

            foreach( Action<string, uint, Func<string>> h in _log_handlers )
            {
                s ??= await s_func( );

                h( level_str, importance, () => s );
            }
        }

        /// <summary>
        /// Returns the most recently pushed language, or UNKNOWN while nothing has been pushed.
        /// </summary>
        public ExpressionTargetLanguage PeekTarget( )
        {
            var stack = _stackTargetLanguage;
            if( stack.Length >= 1 )
            {
                return stack.Last( );
            }
            else
            {
                return ExpressionTargetLanguage.UNKNOWN;
            }
        }

        public ExpressionTargetLanguage PeekPreviousTarget( )
        {
            var stack = _stackTargetLanguage;
            if( stack.Length >= 2 )
            {
                // TakeLast(2).First() gives the entry below the top: for a stack [SQL, JS] this
                // returns SQL. Fewer than two entries gives UNKNOWN.
                return stack.TakeLast( 2 ).First( );
            }
            else
            {
                return ExpressionTargetLanguage.UNKNOWN;
            }
        }

        public void PushTarget( ExpressionTargetLanguage value )
        {
            _stackTargetLanguage = _stackTargetLanguage.Add( value );
        }

        /// <summary>
        /// Removes the top only when at least two entries exist, so the bottom language stays: [A,
        /// B] pops to [A], and popping [A] again leaves [A].
        /// </summary>
        public void PopTarget( )
        {
            var stack = _stackTargetLanguage;
            if( stack.Length >= 2 )
            {
                stack = stack.RemoveAt( stack.Length - 1 );
            }
            _stackTargetLanguage = stack;
        }

        /// <summary>
        /// Looks in the declared functions first, and on a miss loads the script whose name equals
        /// the function name and looks again; returns null when neither finds it.
        /// </summary>
        public ISetFunctionExpression GetFunction( Identifier function_name )
        {
            if( _functions.TryGetValue( function_name, out var expression ) )
            {
                AddLog( LogLevel.DEBUG, 4, () => $"found function in list of functions: function_name = {function_name}" );
                return expression;
            }

            // Loading pushes the script's declarations into _functions through AddFunction, which
            // is why the second lookup can succeed.
            LoadScriptIfNotLoaded( (ScriptName) function_name.Value );

            if( _functions.TryGetValue( function_name, out expression ) )
            {
                AddLog( LogLevel.DEBUG, 4, () => $"found function in list of functions: function_name = {function_name}" );
                return expression;
            }

            AddLog( LogLevel.DEBUG, 4, () => $"could not find function in list of functions: function_name = {function_name}, context = {this}" );
            return null;
        }

        public IEnumerable<ISetFunctionExpression> GetFunctions( ) => _functions.Values;

        public IEnumerable<ITestExpression> GetTests( )
        {
            // Tests come from the script named "tests", loaded on first use for each asset
            // generation.
            LoadScriptIfNotLoaded( (ScriptName) "tests" );
            return _tests.Values;
        }

        public ImmutableDictionary<int, object> GetCallParameterValues( ) => _call_parameter_values;
        public void SetCallParameterValues( ImmutableDictionary<int, object> value ) => _call_parameter_values = value;

        /// <summary>
        /// GetVariableScope and HasVariable dereference BlockStack and the top function frame
        /// without null checks, so they expect a function frame to be on the stack. The order of
        /// checks decides which scope wins when a name exists in several.
        /// </summary>
        public VariableScope GetVariableScope( Identifier name )
        {
            // test for hardcoded variables
            if( name == "DEBUG" ) return VariableScope.GLOBAL;

            // test for scope provided with variable name
            foreach( VariableScope scope in Enum.GetValues( typeof( VariableScope ) ) )
            {
                // A name whose text starts with a scope's name gets that scope at once, before any
                // bag is searched; the first matching enum value in Enum.GetValues order wins
                // here.
                if( name.StartsWith( scope.ToString() ) )
                {
                    return scope;
                }
            }

            // test for block scope
            foreach( var f in this.BlockStack.GetAllFrames() )
            {
                if( f.HasVariable( name ) )
                {
                    return VariableScope.BLOCK;
                }
            }

            // test for function scope
            if( GetFunctionFrame( -1 ).HasVariable( name ) )
            {
                return VariableScope.FUNCTION;
            }

            // test for global scope
            if( _global_variables.HasVariable( name ) )
            {
                return VariableScope.GLOBAL;
            }

            // test for process scope
            if( _process_variables.HasVariable( name ) )
            {
                return VariableScope.PROCESS;
            }

            // test for until sync scope
            if( _untilsync_variables.GetValue( _wrapper ).HasVariable( name ) )
            {
                return VariableScope.UNTILSYNC;
            }

            // test for fallback scope
            if( !name.StartsWith( "fallback" ) )
            {
                var name_fallback = (Identifier) ("fallback" + name.ToString( ));
                if( _global_variables.HasVariable( name_fallback ) )
                {
                    // A name found only through its fallback copy reports BLOCK, so a
                    // default-scope write stores a block variable that shadows the fallback value
                    // instead of overwriting it.
                    return VariableScope.BLOCK;
                }
            }

            // test for default scope

            return VariableScope.DEFAULT;
        }

        /// <summary>
        /// Same search order as GetVariableScope without the prefix test, so a prefix alone does
        /// not make a name exist.
        /// </summary>
        public bool HasVariable( Identifier name )
        {
            // test for hardcoded variables
            if( name == "DEBUG" ) return true;

            // test for block scope
            foreach( var f in this.BlockStack.GetAllFrames() )
            {
                if( f.HasVariable( name ) )
                {
                    return true;
                }
            }

            // test for function scope
            if( GetFunctionFrame( -1 ).HasVariable( name ) )
            {
                return true;
            }

            // test for global scope
            if( _global_variables.HasVariable( name ) )
            {
                return true;
            }

            // test for process scope
            if( _process_variables.HasVariable( name ) )
            {
                return true;
            }

            // test for until sync scope
            if( _untilsync_variables.GetValue( _wrapper ).HasVariable( name ) )
            {
                return true;
            }

            // test for fallback scope
            if( !name.StartsWith( "fallback" ) )
            {
                var name_fallback = (Identifier) ("fallback" + name.ToString( ));
                if( _global_variables.HasVariable( name_fallback ) )
                {
                    return true;
                }
            }

            // no variable found
            return false;
        }

        /// <summary>
        /// Returns the first match in order: DEBUG, block frames, top function frame, globals,
        /// process, until-sync, then the "fallback"+name global. Reads of "DEBUG" return this
        /// context's _debug.
        /// </summary>
        public bool TryGetVariable( Identifier name, out object value )
        {
            // test for hardcoded variables
            if( name == "DEBUG" )
            {
                value = _debug;
                return true;
            }

            // test for block scope
            foreach( var block_frame in this.BlockStack.GetAllFrames() )
            {
                if( block_frame.TryGetVariable( name, out var temp_value ) )
                {
                    value = temp_value;
                    AddLog( LogLevel.DEBUG, 3, () => $"Found variable \"{name}\" in block frame: value = \"{ExpressionHelper.FormatForDebugOutput(temp_value)}\", frame:\n{block_frame}");
                    return true;
                }
            }

            // test for function scope
            var function_frame = GetFunctionFrame( -1 );
            // Unlike GetVariableScope, this path tolerates a missing function frame.
            if( function_frame != null )
            {
                if( function_frame.TryGetVariable( name, out var temp_value ) )
                {
                    value = temp_value;
                    AddLog( LogLevel.DEBUG, 3, () => $"Found variable \"{name}\" in function frame: value = \"{ExpressionHelper.FormatForDebugOutput(temp_value)}\", frame:\n{function_frame}" );
                    return true;
                }
            }

            // test for global scope
            if( _global_variables.Count > 0 )
            {
                // The Count checks skip the lookup on empty bags; they do not change which scope
                // wins.
                if( _global_variables.TryGetVariable( name, out var temp_value ) )
                {
                    value = temp_value;
                    AddLog( LogLevel.DEBUG, 3, () => $"Found variable \"{name}\" in global variables: value = \"{ExpressionHelper.FormatForDebugOutput(temp_value)}\", context:\n{ToString(0)}" );
                    return true;
                }
            }

            // test for process scope
            if( _process_variables.Count > 0 )
            {
                if( _process_variables.TryGetVariable( name, out var temp_value ) )
                {
                    value = temp_value;
                    AddLog( LogLevel.DEBUG, 3, () => $"Found variable \"{name}\" in process variables: value = \"{ExpressionHelper.FormatForDebugOutput(temp_value)}\", context:\n{ToString(0)}" );
                    return true;
                }
            }

            // test for untilsync scope
            var untilsync_variables = _untilsync_variables.GetValue( _wrapper );
            // The until-sync bag is fetched again on every call through the wrapper.
            if( untilsync_variables != null )
            {
                if( untilsync_variables.Count > 0 )
                {
                    if( untilsync_variables.TryGetVariable( name, out var temp_value ) )
                    {
                        value = temp_value;
                        AddLog( LogLevel.DEBUG, 3, () => $"Found variable \"{name}\" in until-sync variables: value = \"{ExpressionHelper.FormatForDebugOutput(temp_value)}\", context:\n{ToString(0)}" );
                        return true;
                    }
                }
            }

            // test for fallback scope
            if( !name.StartsWith( "fallback" ) )
            {
                // Names already starting with "fallback" are not prefixed twice.
                var name_fallback = (Identifier) ("fallback" + name.ToString( ));
                if( _global_variables.TryGetVariable( name_fallback, out var temp_value ) )
                {
                    value = temp_value;
                    AddLog( LogLevel.DEBUG, 3, () => $"Found variable \"{name_fallback}\" in global variables: value = \"{ExpressionHelper.FormatForDebugOutput(temp_value)}\", context:\n{ToString(0)}" );
                    return true;
                }
            }

            // no variable found
            value = null;
            // Importance 0 always passes the _debug check, so a miss is written at ERROR level
            // whenever direct logging is enabled.
            AddLog( LogLevel.ERROR, 0, () => $"Could not find variable \"{name}\" anywhere, return null and status value false: context:\n{ToString(0)}" );
            return false;
        }

        /// <summary>
        /// A miss returns default_value, but still goes through TryGetVariable and so still logs
        /// the error.
        /// </summary>
        public object GetVariable( Identifier name, object default_value = null )
        {
            if( TryGetVariable( name, out var value ) )
            {
                return value;
            }
            else
            {
                return default_value;
            }
        }

        /// <summary>
        /// Scope is settled in steps: DEBUG is special, FALLBACK adds the prefix, DEFAULT asks
        /// GetVariableScope, INVALID becomes BLOCK, and then a matching name prefix overrides
        /// whatever was chosen.
        /// </summary>
        public void SetVariable( Identifier name, object value, VariableScope scope = VariableScope.DEFAULT, VariableAccessOptions options = default )
        {
            // test for hardcoded variables
            if( name == "DEBUG" )
            {
                // Only this context's debug level changes; the value is converted through its
                // string form, with null becoming the empty string.
                _debug = (value?.ToString( ) ?? string.Empty).ToIntegerUnsigned( 0 );
                return;
            }

            // test for fallback argument
            if( scope == VariableScope.FALLBACK )
            {
                // The name is rewritten so later reads of the short name find it through the
                // fallback lookup.
                if( !name.StartsWith( "fallback" ) )
                {
                    name = "fallback" + name.ToString( );
                }
            }

            // test for default scope
            if( scope == VariableScope.DEFAULT )
            {
                // Reusing GetVariableScope makes an assignment update the scope where the name
                // already lives.
                scope = this.GetVariableScope( name );
            }

            // test for invalid scope
            if( scope == VariableScope.INVALID )
            {
                scope = VariableScope.BLOCK;
            }

            // test for scope provided with variable name
            foreach( VariableScope? scope_dyn in Enum.GetValues( typeof( VariableScope ) ) )
            {
                // There is no break, so when several scope names are prefixes of the name, the
                // last matching enum value wins, and any explicit scope argument is replaced.
                if( name.StartsWith( scope_dyn.ToString( ) ) )
                {
                    scope = scope_dyn.Value;
                }
            }

            // Any scope not listed in this switch is reported at ERROR level and nothing is
            // stored.
            switch( scope )
            {
                // These three scopes share the static process bag, so the value is visible to
                // every context in the process.
                case VariableScope.PROCESS:
                case VariableScope.SESSION:
                case VariableScope.STATIC:
                {
                    _process_variables.SetVariable( name, value );
                    break;
                }

                // Both scopes write to the bag obtained through the wrapper.
                case VariableScope.UNTILSYNC:
                case VariableScope.APC:
                {
                    _untilsync_variables.GetValue( _wrapper ).SetVariable( name, value );
                    break;
                }

                // All four scopes write to this context's own global bag.
                case VariableScope.GLOBAL:
                case VariableScope.FALLBACK:
                case VariableScope.Value:
                case VariableScope.Variable:
                {
                    _global_variables.SetVariable( name, value );
                    break;
                }

                case VariableScope.FUNCTION:
                case VariableScope.LocalFunction:
                {
                    // Writes into the top function frame only; outer function frames are never
                    // searched for writes.
                    _function_stack.GetFrame( -1 ).SetVariable( name, value );
                    break;
                }

                case VariableScope.BLOCK:
                {
                    // Starts with the innermost block frame as the target.
                    var block_frame = this.BlockStack.GetFrame( -1 );

                    // Without FORCE_NEW, the first frame in GetAllFrames order that already holds
                    // the name is reused, so an assignment updates an outer block's variable
                    // instead of shadowing it. With FORCE_NEW the value always goes into the top
                    // frame.
                    if( !options.FORCE_NEW )
                    {
                        foreach( var f in this.BlockStack.GetAllFrames( ) )
                        {
                            if( f.HasVariable( name ) )
                            {
                                block_frame = f;
                                break;
                            }
                        }
                    }

                    block_frame.SetVariable( name, value );
                    break;
                }

                default:
                {
                    AddLog( LogLevel.ERROR, 0, $"Scope of variable \"{name}\" is not valid: \"{scope}\" (must be: {Enum.GetValues(typeof(VariableScope)).Cast<VariableScope>().Join(", ")}" );
                    break;
                }
            }
        }

        /// <summary>
        /// Each entry goes through SetVariable with the same scope argument, so per-name prefixes
        /// and the DEBUG rule still apply.
        /// </summary>
        public void SetVariables( IReadOnlyDictionary<Identifier, object> dict, VariableScope scope )
        {
            foreach( var (k, v) in dict )
            {
                SetVariable(
                    name: k,
                    value: v,
                    scope: scope
                );
            }
        }

        public IEnumerable<(Identifier, object)> GetAllGlobalVariables( ) => _global_variables.GetAll();

        /// <summary>
        /// Lazy iterator, so it reflects the bags as they are while it is enumerated. A name held
        /// in several places is yielded once for each place: globals first, then the top function
        /// frame, then block frames.
        /// </summary>
        public IEnumerable<(Identifier, object)> GetAllVariables( )
        {
            foreach( var (k, v) in _global_variables.GetAll() )
            {
                yield return (k, v);
            }

            foreach( var (k, v) in GetFunctionFrame( -1 ).GetAllVariables() )
            {
                yield return (k, v);
            }

            // GetAllFrames is reversed here, so block frames come out in the opposite order from
            // the one the lookups search.
            foreach( var f in BlockStack.GetAllFrames().Reverse() )
            {
                foreach( var (k, v) in f.GetAllVariables() )
                {
                    yield return (k, v);
                }
            }
        }

        public FunctionStack FunctionStack => _function_stack;

        /// <summary>
        /// The block stack belongs to the top function frame, so pushing or popping a function
        /// frame switches which block stack variable lookups see.
        /// </summary>
        public BlockStack BlockStack => _function_stack.GetFrame( -1 )?.BlockStack;

        public FunctionFrame GetFunctionFrame( int index ) => _function_stack.GetFrame( index );

        /// <summary>
        /// Index -1 addresses the innermost block frame of the top function frame.
        /// </summary>
        public BlockFrame GetBlockFrame( int index ) => _function_stack.GetFrame( -1 )?.BlockStack.GetFrame( index );

        /// <summary>
        /// Pushes a frame that fits the expression and returns it with the action that pops it.
        /// Function expressions get a FunctionFrame and if/else, while and foreach get a
        /// BlockFrame; anything else gets a null frame and a pop action that does nothing.
        /// </summary>
        public (IFrame, Action) DetectAndPushFrame( IExpression expression )
        {
            if( expression == null )
            {
                throw new ExpressionException( $"Cannot push frame for expression null." );
            }

            IFrame frame;
            Action pop_frame_func;

            switch( expression )
            {
                case IExecuteFunctionExpression function_PN:
                {
                    var function_frame = new FunctionFrame( function_PN );

                    this.FunctionStack.PushFrame( function_frame );

                    frame = function_frame;
                    pop_frame_func = () =>
                    {
                        // The pop action names the exact frame it pushed, and pops must run in
                        // reverse push order.
                        this.FunctionStack.PopFrame( function_frame );
                    };

                    break;
                }

                case IfElseExpression if_else_PN:
                case WhileExpression while_PN:
                case ForeachExpression foreach_PN:
                {
                    var stack = BlockStack;
                    if( stack == null )
                    {
                        throw new ExpressionException( $"Cannot push frame for expression {expression} if block stack is null." );
                    }

                    var block_frame = new BlockFrame( expression );

                    stack.PushFrame( block_frame );

                    frame = block_frame;
                    pop_frame_func = () =>
                    {
                        // this.BlockStack is read again when the action runs, so the same function
                        // frame must be on top at pop time as at push time.
                        this.BlockStack.PopFrame( block_frame );
                    };

                    break;
                }

                default:
                {
                    frame = null;
                    pop_frame_func = () => { };
                    break;
                }
            }

            return (frame, pop_frame_func);
        }

        // IExpressionDeclarationCollector

        IExpressionContext IExpressionDeclarationCollector.Context => this;

        /// <summary>
        /// SetItem replaces an entry with the same name, so a later declaration of a function
        /// overrides an earlier one.
        /// </summary>
        void IExpressionDeclarationCollector.AddFunction( ISetFunctionExpression expression )
        {
            var function_name = expression.GetFunctionName( );
            _functions = _functions.SetItem( function_name, expression );
        }

        /// <summary>
        /// Tests are keyed by name with the same rule: the last one added wins.
        /// </summary>
        void IExpressionDeclarationCollector.AddTest( ITestExpression expression )
        {
            var test_name = expression.TestName;
            _tests = _tests.SetItem( test_name, expression );
        }

        /// <summary>
        /// Hooks are not kept in this context; they go straight to the wrapper's
        /// ExpressionHookService.
        /// </summary>
        void IExpressionDeclarationCollector.AddHook( Func<Task<ExpressionHook>> hook_func )
        {
            _wrapper.Get<ExpressionHookService>().AddHookFunc( hook_func );
        }

        // tostring

        public override string ToString( ) => ToString( 0 );

        /// <summary>
        /// Lists globals only when TryGetAll returns true, followed by the function stack; used in
        /// the debug and error messages of the variable lookups.
        /// </summary>
        public string ToString( int indent )
        {
            var sb = new StringBuilder( );
            sb.Append( "Context: " ); sb.Append( "\n" );
            if( _global_variables.TryGetAll( out var variables ) )
            {
                sb.Append( ExpressionHelper.GetIndent(indent+1) ); sb.Append( "variables:" ); sb.Append( "\n" );
                foreach( var (id, value ) in variables )
                {
                    sb.Append( ExpressionHelper.GetIndent( indent+2 ) ); sb.Append( "\"" ); sb.Append( id ); sb.Append( "\" = " ); sb.Append( ExpressionHelper.FormatForDebugOutput( value ) ); sb.Append( "\n" );
                }
            }
            sb.Append( ExpressionHelper.GetIndent( indent+1 ) ); sb.Append( "functions:" ); sb.Append( "\n" );
            sb.Append( _function_stack.ToString( indent+2 ) );
            return sb.ToString();
        }

        /// <summary>
        /// Passing null stops capturing; IsOutputCaptured then reports false.
        /// </summary>
        public void CaptureOutput( Action<(string,string)>? value ) => _capture_output_print_line = value;

        public bool IsOutputCaptured( out Action<(string, string)>? out_value )
        {
            out_value = _capture_output_print_line;
            return out_value != null;
        }

        public bool IsAsync( ) => _is_async != 0;

        public void IncreaseAsync( ) => _is_async += 1;

        public void DecreaseAsync( ) => _is_async -= 1;

        /// <summary>
        /// Returns null when no SQL service has been pushed.
        /// </summary>
        public INonGenericBaseTableService? PeekSqlService( ) => _sql_services.LastOrDefault();

        public void PushSqlService( INonGenericBaseTableService value ) => _sql_services = _sql_services.Add( value );

        /// <summary>
        /// Returns the previous name so a caller can put it back after a nested query.
        /// </summary>
        public string? SwitchSqlQueryVariableName( string? value )
        {
            var temp = _sql_query_variable_name;
            _sql_query_variable_name = value;
            return temp;
        }

        public string? GetSqlQueryVariableName( ) => _sql_query_variable_name;

        public void PopSqlService( )
        {
            if( _sql_services.Length > 0 )
            {
                // Removes only the top service; popping an empty stack does nothing.
                _sql_services = _sql_services.SkipLast(1).ToImmutableArray();
            }
        }

        /// <summary>
        /// Handlers are only ever added, and AddLog and AddLogAsync call them in the order added.
        /// </summary>
        public void AddLogHandler( Action<string, uint, Func<string>> a ) => _log_handlers = _log_handlers.Add( a );
    }
}
