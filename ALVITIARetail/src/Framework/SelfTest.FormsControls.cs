/*
 * Top-level self-test that groups the forms-control tests. It builds no page itself and finds its
 * children by reflection over the registered assemblies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Immutable;
using Xamarin.Forms;
using ALVITIA.Forms;

namespace ALVITIA.Framework
{
    internal sealed class SelfTest_FormsControls : SelfTestDefinition
    {
        public SelfTest_FormsControls(IWindowContext window_context) : base(window_context) { }

        public override string Name { get { return "Forms Controls"; } }
        public override string Description { get { return "Forms Controls"; } }
        public override bool ExpectedOutcome { get { return true; } }
        public override bool IsEnabled { get { return true; } }
        public override bool IsTopLevel { get { return true; } }
        public override bool IsExecutableByItself { get { return false; } }
        public override int TimoutSeconds { get { return 1; } }

        /// <summary>
        /// With no page of its own, the work falls to the child tests found below.
        /// </summary>
        protected override BasePageControl _createPage() => null;

        /// <summary>
        /// Each type assignable to SelfTest_FormsControls_Base, including that abstract class
        /// itself, is created with _window_context. Creation that throws, as for the abstract base,
        /// yields null and is filtered out.
        /// </summary>
        protected override IEnumerable<SelfTestDefinition> _getChildTests() =>
            from a in _wrapper.GetRegisteredAssemblies()
            from t in a.GetTypes()
            where typeof(SelfTest_FormsControls_Base).IsAssignableFrom(t)
            select (new Func<SelfTestDefinition>(() =>
            {
                try
                {
                    return Activator.CreateInstance(t, _window_context) as SelfTestDefinition;
                }
                catch (Exception) { return null; }
            }))() into n
            where n != null
            select n;
    }
}
