/*
 * Wires the retail module into the app at startup and forwards the wrapper's own log messages to
 * the console queue and the app log. Startup first registers services from a set of assemblies,
 * routes main-thread checks and dispatch through Xamarin.Forms, and builds the schema framework.
 * It then declares every table, pairing each name with its model, shared table instance and
 * service, and finally maps list item wrapper types to the cells that draw them. The lambdas
 * stored in those registries run later, when a table, model, service or cell is first needed,
 * which is why the services are registered before anything that looks them up. Log forwarding
 * installs a handler that drains the wrapper's queued messages as one formatted batch and runs it
 * once at once, so earlier messages are flushed too.
 */
using ALVITIA;
using ALVITIA.Standard;
using ALVITIA.DatabaseSchema;
using ALVITIA.Logging;
using ALVITIA.Retail;
using ALVITIA.Retail.Tourplanner.Services;
using ALVITIA.Retail.Postool;
using ALVITIA.Retail.Ui.PostoolUiModel;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Forms;
using ALVITIA.Standard.Services;
using ALVITIA.SQLite.Generic;
using ALVITIA.Crypto;
using ALVITIA.Network.Http;
using ALVITIA.Expressions;

/// <summary>
/// Holds the module's startup registration. It has no instance state; both methods are static and
/// act on the `Wrapper` passed in and on global registries.
/// </summary>
public sealed class Assembly_Module_Retail
{
    /// <summary>
    /// Startup wiring, in this order: service assemblies, UI-thread hooks, schema setup, table
    /// declarations, then list cell mappings. It assigns static state (`MainThread`, `Tables`,
    /// `UnifiedTemplateSelector`), so it is meant to run once, before any page uses those
    /// registries.
    /// </summary>
    public static void LoadAssemblies(
        Wrapper wrapper)
    {      
        // Each type argument is used only to name the assembly to scan for services. These calls
        // run before the main-thread hooks, the schema setup and the table registrations below, so
        // the services already exist when the lambdas in those parts are later called.
        wrapper.Services.AddFromAssembly <Assembly_DK_Forms>  (          );
        // Registers the services declared in this module's own assembly.
        wrapper.Services.AddFromAssembly <Assembly_Module_Retail>();
        // The SQLite assembly is reached through `SQLiteService_Generic`, imported from
        // `ALVITIA.SQLite.Generic`. Which assembly gets scanned follows wherever that type is
        // declared, so moving the class to another assembly silently changes what this line
        // registers. The call itself does not fail at startup if the table services later need
        // something from here; a missing service only shows up when a `w.Get<...>()` lambda in the
        // table list below is first run.
        wrapper.Services.AddFromAssembly <SQLiteService_Generic>  (     );
        // The cryptography assembly is named through the concrete `StandardCryptographyService`
        // class from `ALVITIA.Crypto`. Each `AddFromAssembly` call stands alone, so dropping this
        // one still leaves every other assembly registered; only lookups for services declared in
        // the crypto assembly are affected, and those lookups happen later, outside this method.
        wrapper.Services.AddFromAssembly <StandardCryptographyService>();
        // The HTTP assembly is picked through `StandardHttpService` from `ALVITIA.Network.Http`.
        // Like the calls around it, this returns nothing that is checked here, so a service this
        // assembly was expected to provide is only found to be absent when some later `Get` asks
        // for it.
        wrapper.Services.AddFromAssembly <StandardHttpService>    (      );
        // `BaseDialogService` serves only as the marker for its assembly here. Using a base class
        // as the marker works the same as a concrete one, because only the declaring assembly of
        // the type argument is passed along, not the type's role.
        wrapper.Services.AddFromAssembly <BaseDialogService>      (      );        
        // The expression assembly is named through `BaseExpressionService`, from the same
        // `ALVITIA.Expressions` namespace that supplies `IExpression`, which keys the expression
        // cell further down. The expression function and playground tables below fetch their
        // services with `w.Get`, and that lookup can only succeed if the assembly declaring those
        // services is one of those added here.
        wrapper.Services.AddFromAssembly <BaseExpressionService>  (      );

        // The app framework assembly is added after the shared libraries. Any code that depends on
        // registration order sees it last.
        wrapper.Services.AddFromAssembly <Assembly_DK_AppFramework>();

        // The `w` argument is ignored. "On the main thread" is defined purely as Xamarin.Forms
        // reporting that no invoke is required.
        MainThread.PlatformIsMainThread     = w => !Xamarin.Forms.Device.IsInvokeRequired;
        // Work is always queued asynchronously through Xamarin.Forms, even when the caller is
        // already on the UI thread. The caller does not wait for `a` to run, and `w` is ignored
        // here as well.
        MainThread.PlatformBeginInvokeOnMainThread
            = ( w, a )
            => Xamarin.Forms.Device.BeginInvokeOnMainThread( a );
            
        // The new instance is not stored. Only what its constructor does matters, and it runs
        // before the table list below is registered.
        new SchemaDeclarationFramework();

        // Each definition pairs a table name, a group, a short name, the model type, a factory for
        // the shared table instance, a model constructor taking `p`, and a service lookup on `w`.
        // The last three are lambdas, so no table, model or service is created while this array is
        // built; they are only touched when the definition is used. The model type and the type
        // built by the model lambda must match in every entry, and the service fetched by the last
        // lambda must be one of the services registered from the assemblies above. The array is
        // passed in one call, so all entries arrive together in the order written. Adding a table
        // means adding a full entry here; the model, table class and service for it must exist, or
        // the file does not compile.
        Tables.Register( new[]
        {
            new TableDefinition( "_config", "default", "Config", typeof( ConfigModel ),
                () => TableFactory <ConfigTable   >.StaticInstance, p => new ConfigModel   ( p ),
                             w => w.Get <ConfigService   >() ),

            new TableDefinition( "_legal", "default", "Legal", typeof( LegalModel ),
                () => TableFactory <LegalTable>.StaticInstance, p => new LegalModel ( p ),
                             w => w.Get <LegalService>() ),

            new TableDefinition( "_legal_consent", "default", "LegalConsent", typeof( LegalConsentModel ),
                () => TableFactory <LegalConsentTable>.StaticInstance, p => new LegalConsentModel ( p ),
                             w => w.Get <LegalConsentService>() ),

            new TableDefinition( "acl_group", "default", "AclGroup", typeof( AclGroupModel ),
                () => TableFactory <AclGroupTable>.StaticInstance, p => new AclGroupModel ( p ),
                             w => w.Get <AclGroupService>() ),

            new TableDefinition( "account_user", "app", "AccountUser", typeof( AccountUserModel ),
                () => TableFactory <AccountUserTable>.StaticInstance, p => new AccountUserModel ( p ),
                             w => w.Get <AccountUserService>() ),

            new TableDefinition( "action", "rm", "Action", typeof( ActionModel ),
                () => TableFactory <ActionTable>.StaticInstance, p => new ActionModel ( p ),
                             w => w.Get <ActionService>() ),

            new TableDefinition( "app_help", "app", "AppHelp", typeof( AppHelpModel ),
                () => TableFactory <AppHelpTable>.StaticInstance, p => new AppHelpModel ( p ),
                             w => w.Get <AppHelpService>()),

            new TableDefinition( "app_message", "app", "AppMessage", typeof( AppMessageModel ),
                () => TableFactory <AppMessageTable>.StaticInstance, p => new AppMessageModel ( p ),
                             w => w.Get <AppMessageService>() ),

            new TableDefinition( "app_notification", "app", "AppNotification", typeof( AppNotificationModel ),
                () => TableFactory <AppNotificationTable>.StaticInstance, p => new AppNotificationModel ( p ),
                             w => w.Get <AppNotificationService>()),

            new TableDefinition( "app_permission_control", "app", "AppPermissionControl", typeof( AppPermissionControlModel ),
                () => TableFactory <AppPermissionControlTable>.StaticInstance, p => new AppPermissionControlModel ( p ),
                             w => w.Get <AppPermissionControlService>() ),

            new TableDefinition( "app_permission_page", "app", "AppPermissionPage", typeof( AppPermissionPageModel ),
                () => TableFactory <AppPermissionPageTable>.StaticInstance, p => new AppPermissionPageModel ( p ),
                             w => w.Get <AppPermissionPageService>() ),            

            new TableDefinition( "app_table", "app", "AppTable", typeof( AppTableModel ),
                () => TableFactory <AppTableTable>.StaticInstance, p => new AppTableModel ( p ),
                             w => w.Get <AppTableService>() ),

            new TableDefinition( "app_test_result", "app", "AppTestResult", typeof( AppTestResultModel ),
                () => TableFactory <AppTestResultTable>.StaticInstance, p => new AppTestResultModel ( p ),
                             w => w.Get <AppTestResultService>() ),

            new TableDefinition( "app_user_activity", "app", "AppUserActivity", typeof( AppUserActivityModel ),
                () => TableFactory <AppUserActivityTable>.StaticInstance, p => new AppUserActivityModel ( p ),
                             w => w.Get <AppUserActivityService>() ),

            new TableDefinition( "cms", "rm", "Cms", typeof( CmsModel ),
                () => TableFactory <CmsTable>.StaticInstance, p => new CmsModel   ( p ),
                             w => w.Get <CmsService>() ),

            new TableDefinition( "cms_file", "rm", "CmsFile", typeof( CmsFileModel ),
                () => TableFactory <CmsFileTable>.StaticInstance, p => new CmsFileModel ( p ),
                             w => w.Get <CmsFileService>() ),

            new TableDefinition( "comment", "default", "Comment", typeof( CommentModel ),
                () => TableFactory <CommentTable>.StaticInstance, p => new CommentModel ( p ),
                             w => w.Get <CommentService>() ),
            
            new TableDefinition( "competitor", "rm", "Competitor", typeof( CompetitorModel ),
                () => TableFactory <CompetitorTable>.StaticInstance, p => new CompetitorModel ( p ),
                             w => w.Get <CompetitorService>() ),

             new TableDefinition( "competitor_postool", "rm", "Competitor", typeof( CompetitorPostoolModel ),
                () => TableFactory <CompetitorPostoolTable>.StaticInstance, p => new CompetitorPostoolModel ( p ),
                             w => w.Get <CompetitorPostoolService>() ),

             new TableDefinition( "competitor_sis", "rm", "CompetitorSis", typeof( CompetitorSisModel ),
                () => TableFactory <CompetitorSisTable>.StaticInstance, p => new CompetitorSisModel ( p ),
                             w => w.Get <CompetitorSisService>() ),

             new TableDefinition( "competitor_shelfshare", "rm", "CompetitorShelfshare", typeof( CompetitorShelfshareModel ),
                () => TableFactory <CompetitorShelfshareTable>.StaticInstance, p => new CompetitorShelfshareModel ( p ),
                             w => w.Get <CompetitorShelfshareService>() ),

             new TableDefinition( "competitor_popmaterial", "rm", "CompetitorPopmaterial", typeof( CompetitorPopmaterialModel ),
                () => TableFactory <CompetitorPopmaterialTable>.StaticInstance, p => new CompetitorPopmaterialModel ( p ),
                             w => w.Get <CompetitorPopmaterialService>() ),

            new TableDefinition( "dunning", "rm", "Dunning", typeof( DunningModel ),
                () => TableFactory <DunningTable>.StaticInstance, p => new DunningModel ( p ),
                             w => w.Get <DunningService>() ),

            new TableDefinition( "dunning_item", "rm", "DunningItem", typeof( DunningItemModel ),
                () => TableFactory <DunningItemTable>.StaticInstance, p => new DunningItemModel ( p ),
                             w => w.Get <DunningItemService>() ),

            new TableDefinition( "expression_function", "default", "ExpressionFunction", typeof( ExpressionFunctionModel ),
                () => TableFactory <ExpressionFunctionTable>.StaticInstance, p => new ExpressionFunctionModel ( p ),
                             w => w.Get <ExpressionFunctionService>() ),

            new TableDefinition( "expression_playground", "default", "ExpressionPlayground", typeof( ExpressionPlaygroundModel ),
                () => TableFactory <ExpressionPlaygroundTable>.StaticInstance, p => new ExpressionPlaygroundModel ( p ),
                             w => w.Get <ExpressionPlaygroundService>() ),

            new TableDefinition( "file", "app", "File", typeof( FileModel ),
                () => TableFactory <FileTable>.StaticInstance, p => new FileModel ( p ),
                             w => w.Get <FileService>() ),

            new TableDefinition( "fms_list_type_survey", "fms", "TypeSurvey", typeof( FmsListTypeSurveyModel ),
                () => TableFactory <FmsListTypeSurveyTable>.StaticInstance, p => new FmsListTypeSurveyModel ( p ),
                             w => w.Get <FmsListTypeSurveyService>()),

            new TableDefinition( "fms_survey", "fms", "Survey", typeof( FmsSurveyModel ),
                () => TableFactory <FmsSurveyTable>.StaticInstance, p => new FmsSurveyModel ( p ),
                             w => w.Get <FmsSurveyService>()),

            new TableDefinition( "fms_survey_action", "fms", "SurveyAction", typeof( FmsSurveyActionModel ),
                () => TableFactory <FmsSurveyActionTable>.StaticInstance, p => new FmsSurveyActionModel ( p ),
                             w => w.Get <FmsSurveyActionService>()),

            new TableDefinition( "fms_survey_shop", "fms", "SurveyShop", typeof( FmsSurveyShopModel ),
                () => TableFactory <FmsSurveyShopTable>.StaticInstance, p => new FmsSurveyShopModel ( p ),
                             w => w.Get <FmsSurveyShopService>() ),

            new TableDefinition( "fms_survey_user", "fms", "SurveyUser", typeof( FmsSurveyUserModel ),
                () => TableFactory <FmsSurveyUserTable>.StaticInstance, p => new FmsSurveyUserModel ( p ),
                             w => w.Get <FmsSurveyUserService>() ),

            new TableDefinition( "inquiry", "rm", "Inquiry", typeof( InquiryModel ),
                () => TableFactory <InquiryTable>.StaticInstance, p => new InquiryModel ( p ),
                             w => w.Get <InquiryService>() ),

            new TableDefinition( "list", "rm", "List", typeof( ListModel ),
                () => TableFactory <ListTable>.StaticInstance, p => new ListModel ( p ),
                             w => w.Get <ListService>() ),

            new TableDefinition( "list_account", "rm", "Account", typeof( ListAccountModel ),
                () => TableFactory <ListAccountTable>.StaticInstance, p => new ListAccountModel ( p ),
                             w => w.Get <ListAccountService>()),

            new TableDefinition( "list_company", "rm", "Company", typeof( ListCompanyModel ),
                () => TableFactory <ListCompanyTable>.StaticInstance, p => new ListCompanyModel ( p ),
                             w => w.Get <ListCompanyService>()),

            new TableDefinition( "list_country", "rm", "Country", typeof( ListCountryModel ),
                () => TableFactory <ListCountryTable>.StaticInstance, p => new ListCountryModel ( p ),
                             w => w.Get <ListCountryService>() ),

            new TableDefinition( "list_country_state", "rm", "CountryState", typeof( ListCountryStateModel ),
                () => TableFactory <ListCountryStateTable>.StaticInstance, p => new ListCountryStateModel ( p ),
                             w => w.Get <ListCountryStateService>()),

            new TableDefinition( "list_division", "rm", "Division", typeof( ListDivisionModel ),
                () => TableFactory <ListDivisionTable>.StaticInstance, p => new ListDivisionModel ( p ),
                             w => w.Get <ListDivisionService>() ),

            new TableDefinition( "list_division_cluster", "rm", "DivisionCluster", typeof( ListDivisionClusterModel ),
                () => TableFactory <ListDivisionClusterTable>.StaticInstance, p => new ListDivisionClusterModel ( p ),
                             w => w.Get <ListDivisionClusterService>()),
            
            new TableDefinition( "list_division_sub", "rm", "DivisionSub", typeof( ListDivisionSubModel ),
                () => TableFactory <ListDivisionSubTable>.StaticInstance, p => new ListDivisionSubModel ( p ),
                             w => w.Get <ListDivisionSubService>() ),           

            new TableDefinition( "list_type_competitor", "rm", "TypeCompetitor", typeof( ListTypeCompetitorModel ),
                () => TableFactory <ListTypeCompetitorTable>.StaticInstance, p => new ListTypeCompetitorModel ( p ),
                             w => w.Get <ListTypeCompetitorService>() ),

             new TableDefinition( "list_type_competitor_postool", "rm", "TypeCompetitorPostool", typeof( ListTypeCompetitorPostoolModel ),
                () => TableFactory <ListTypeCompetitorPostoolTable>.StaticInstance, p => new ListTypeCompetitorPostoolModel ( p ),
                             w => w.Get <ListTypeCompetitorPostoolService>() ),

            new TableDefinition( "list_type_competitor_popmaterial", "rm", "TypeCompetitorPopmaterial", typeof( ListTypeCompetitorPopmaterialModel ),
                () => TableFactory <ListTypeCompetitorPopmaterialTable>.StaticInstance, p => new ListTypeCompetitorPopmaterialModel ( p ),
                             w => w.Get <ListTypeCompetitorPopmaterialService>() ),

            new TableDefinition( "list_type_competitor_shelfzone", "rm", "TypeCompetitorShelfzone", typeof( ListTypeCompetitorShelfzoneModel ),
                () => TableFactory <ListTypeCompetitorShelfzoneTable>.StaticInstance, p => new ListTypeCompetitorShelfzoneModel ( p ),
                             w => w.Get <ListTypeCompetitorShelfzoneService>() ),

            new TableDefinition( "list_type_material", "rm", "TypeMaterial", typeof( ListTypeMaterialModel ),
                () => TableFactory <ListTypeMaterialTable>.StaticInstance, p => new ListTypeMaterialModel ( p ),
                             w => w.Get <ListTypeMaterialService>()),

            new TableDefinition( "list_type_postool", "rm", "TypePostool", typeof( ListTypePostoolModel ),
                () => TableFactory <ListTypePostoolTable>.StaticInstance, p => new ListTypePostoolModel ( p ),
                             w => w.Get <ListTypePostoolService>()),

            new TableDefinition( "list_type_postool_layout", "rm", "TypePostoolLayout", typeof( ListTypePostoolLayoutModel ),
                () => TableFactory <ListTypePostoolLayoutTable>.StaticInstance, p => new ListTypePostoolLayoutModel ( p ),
                             w => w.Get <ListTypePostoolLayoutService>()),

            new TableDefinition( "list_type_postool_module", "rm", "TypePostoolModule", typeof( ListTypePostoolModuleModel ),
                () => TableFactory <ListTypePostoolModuleTable>.StaticInstance, p => new ListTypePostoolModuleModel ( p ),
                             w => w.Get <ListTypePostoolModuleService>()),
            
            new TableDefinition( "list_type_postool_portlayout", "rm", "TypePostoolPortlayout", typeof( ListTypePostoolPortlayoutModel ),
                () => TableFactory <ListTypePostoolPortlayoutTable>.StaticInstance, p => new ListTypePostoolPortlayoutModel ( p ),
                             w => w.Get <ListTypePostoolPortlayoutService>()),
                             
            new TableDefinition( "list_type_product", "rm", "TypeProduct", typeof( ListTypeProductModel ),
                () => TableFactory <ListTypeProductTable>.StaticInstance, p => new ListTypeProductModel ( p ),
                             w => w.Get <ListTypeProductService>() ),

            new TableDefinition( "list_type_product_software", "rm", "TypeProductSoftware", typeof( ListTypeProductSoftwareModel ),
                () => TableFactory <ListTypeProductSoftwareTable>.StaticInstance, p => new ListTypeProductSoftwareModel ( p ),
                             w => w.Get <ListTypeProductSoftwareService>() ),        
                             
            new TableDefinition( "list_type_rmd_space", "rmd", "TypeRmdSpace", typeof( ListTypeRmdSpaceModel ),
                () => TableFactory <ListTypeRmdSpaceTable>.StaticInstance, p => new ListTypeRmdSpaceModel ( p ),
                             w => w.Get <RmdListTypeSpaceService>()),

            new TableDefinition( "list_type_shop_department", "rm", "TypeShopDepartment", typeof( ListTypeShopDepartmentModel ),
                () => TableFactory <ListTypeShopDepartmentTable>.StaticInstance, p => new ListTypeShopDepartmentModel ( p ),
                             w => w.Get <ListTypeShopDepartmentService>()),

            new TableDefinition( "list_type_sis", "rm", "TypeSis", typeof( ListTypeSisModel ),
                () => TableFactory <ListTypeSisTable>.StaticInstance, p => new ListTypeSisModel ( p ),
                             w => w.Get <ListTypeSisService>() ),

            new TableDefinition( "list_type_validator", "rm", "TypeValidator", typeof( ListTypeValidatorModel ),
                () => TableFactory <ListTypeValidatorTable>.StaticInstance, p => new ListTypeValidatorModel ( p ),
                             w => w.Get <ListTypeValidatorService>() ),
                             
            new TableDefinition( "material", "rm", "Material", typeof( MaterialModel ),
                () => TableFactory <MaterialTable>.StaticInstance, p => new MaterialModel ( p ),
                             w => w.Get <MaterialService>() ),

            new TableDefinition( "operation", "rm", "Operation", typeof( OperationModel ),
                () => TableFactory <OperationTable>.StaticInstance, p => new OperationModel ( p ),
                             w => w.Get <OperationService>() ),

            new TableDefinition( "operation_group", "rm", "OperationGroup", typeof( OperationGroupModel ),
                () => TableFactory <OperationGroupTable>.StaticInstance, p => new OperationGroupModel ( p ),
                             w => w.Get <OperationGroupService>()),

            new TableDefinition( "operation_group_visibility", "rm", "OperationGroupVisibility", typeof( OperationGroupVisibilityModel ),
                () => TableFactory <OperationGroupVisibilityTable>.StaticInstance, p => new OperationGroupVisibilityModel ( p ),
                             w => w.Get <OperationGroupVisibilityService>() ),    
            
            new TableDefinition( "operation_shop", "rm", "OperationShop", typeof( OperationShopModel ),
                () => TableFactory <OperationShopTable>.StaticInstance, p => new OperationShopModel ( p ),
                             w => w.Get <OperationShopService>()),

            new TableDefinition( "postool", "rm", "Postool", typeof( PostoolModel ),
                () => TableFactory <PostoolTable>.StaticInstance, p => new PostoolModel ( p ),
                             w => w.Get <PostoolService>() ), 

            new TableDefinition( "postool_guideline", "rm", "PostoolGuideline", typeof( PostoolGuidelineModel ),
                () => TableFactory <PostoolGuidelineTable>.StaticInstance, p => new PostoolGuidelineModel ( p ),
                             w => w.Get <PostoolGuidelineService>() ),

            new TableDefinition( "postool_guideline2type_postool_layout", "rm", "PostoolGuideline2typePostoolLayout", typeof( PostoolGuideline2typePostoolLayoutModel ),
                () => TableFactory <PostoolGuideline2typePostoolLayoutTable>.StaticInstance, p => new PostoolGuideline2typePostoolLayoutModel ( p ), 
                             w => w.Get <PostoolGuideline2typePostoolLayoutService>() ),

            new TableDefinition( "postool_layout", "rm", "PostoolLayout", typeof( PostoolLayoutModel ),
                () => TableFactory <PostoolLayoutTable>.StaticInstance, p => new PostoolLayoutModel ( p ),
                             w => w.Get <PostoolLayoutService>() ),

            new TableDefinition( "postool_layout_port", "rm", "PostoolLayoutPort", typeof( PostoolLayoutPortModel ),
                () => TableFactory <PostoolLayoutPortTable>.StaticInstance, p => new PostoolLayoutPortModel ( p ),
                             w => w.Get <PostoolLayoutPortService>() ),
                             
            new TableDefinition( "postool_layout_rule", "rm", "PostoolLayoutRule", typeof( PostoolLayoutRuleModel ),
                () => TableFactory <PostoolLayoutRuleTable>.StaticInstance, p => new PostoolLayoutRuleModel ( p ),
                             w => w.Get <PostoolLayoutRuleService>()),        
            
            new TableDefinition( "product", "rm", "Product", typeof( ProductModel ),
                () => TableFactory <ProductTable>.StaticInstance, p => new ProductModel ( p ),
                             w => w.Get <ProductService>() ),

            new TableDefinition( "region", "rm", "Region", typeof( RegionModel ),
                () => TableFactory <RegionTable>.StaticInstance, p => new RegionModel ( p ),
                             w => w.Get <RegionService>() ),

            new TableDefinition( "region_area", "rm", "RegionArea", typeof( RegionAreaModel ),
                () => TableFactory <RegionAreaTable>.StaticInstance, p => new RegionAreaModel ( p ),
                             w => w.Get <RegionAreaService>() ),

            new TableDefinition( "region_area_zoning", "rm", "RegionAreaZoning", typeof( RegionAreaZoningModel ),
                () => TableFactory <RegionAreaZoningTable>.StaticInstance, p => new RegionAreaZoningModel ( p ),
                             w => w.Get <RegionAreaZoningService>() ),

            new TableDefinition( "request_field", "request", "Field", typeof( RequestFieldModel ),
                () => TableFactory <RequestFieldTable>.StaticInstance, p => new RequestFieldModel ( p ),
                             w => w.Get <RequestFieldService>()),

            new TableDefinition( "request_form", "request", "Form", typeof( RequestFormModel ),
                () => TableFactory <RequestFormTable>.StaticInstance, p => new RequestFormModel ( p ),                             
                             w => w.Get <RequestFormService>() ),

            new TableDefinition( "request_form_data", "request", "FormData", typeof( RequestFormDataModel ),
                () => TableFactory <RequestFormDataTable>.StaticInstance, p => new RequestFormDataModel ( p ),
                             w => w.Get <RequestFormDataService>() ),

            new TableDefinition( "request_form_block", "request", "FormBlock", typeof( RequestFormBlockModel ),
                () => TableFactory <RequestFormBlockTable  >.StaticInstance, p => new RequestFormBlockModel   ( p ),
                             w => w.Get <RequestFormBlockService  >() ),

            new TableDefinition( "request_form_tab", "request", "FormTab", typeof( RequestFormTabModel ),
                () => TableFactory <RequestFormTabTable>.StaticInstance, p => new RequestFormTabModel ( p ),
                             w => w.Get <RequestFormTabService>()),

            new TableDefinition( "request_issue", "request", "Issue", typeof( RequestIssueModel ),
                () => TableFactory <RequestIssueTable>.StaticInstance, p => new RequestIssueModel ( p ),
                             w => w.Get <RequestIssueService>() ),

            new TableDefinition( "request_issue_data", "request", "IssueData", typeof( RequestIssueDataModel ), 
                () => TableFactory <RequestIssueDataTable>.StaticInstance, p => new RequestIssueDataModel ( p ),
                             w => w.Get <RequestIssueDataService>() ),

            new TableDefinition( "request_issue_group", "request", "IssueGroup", typeof( RequestIssueGroupModel ),
                () => TableFactory <RequestIssueGroupTable>.StaticInstance, p => new RequestIssueGroupModel ( p ),
                             w => w.Get <RequestIssueGroupService>() ),

            new TableDefinition( "request_action", "request", "Action", typeof( RequestActionModel ),
                () => TableFactory <RequestActionTable>.StaticInstance, p => new RequestActionModel ( p ),
                             w => w.Get <RequestActionService>() ),

            new TableDefinition( "request_list_type_issue", "request", "TypeIssue", typeof( RequestListTypeIssueModel ),
                () => TableFactory <RequestListTypeIssueTable>.StaticInstance, p => new RequestListTypeIssueModel ( p ),
                             w => w.Get <RequestListTypeIssueService>() ),

            new TableDefinition( "request_status", "request", "Status", typeof( RequestStatusModel ),
                () => TableFactory <RequestStatusTable>.StaticInstance, p => new RequestStatusModel ( p ),
                             w => w.Get <RequestStatusService>() ),

            new TableDefinition( "request_transition", "request", "Transition", typeof( RequestTransitionModel ),
                () => TableFactory <RequestTransitionTable>.StaticInstance, p => new RequestTransitionModel ( p ),
                             w => w.Get <RequestTransitionService>() ),

            new TableDefinition( "request_comment", "request", "Comment", typeof( RequestCommentModel ),
                () => TableFactory <RequestCommentTable>.StaticInstance, p => new RequestCommentModel ( p ),
                             w => w.Get <RequestCommentService>() ),

            new TableDefinition( "request_file", "request", "File", typeof( RequestFileModel ),
                () => TableFactory <RequestFileTable       >.StaticInstance, p => new RequestFileModel   ( p ),
                             w => w.Get <RequestFileService       >() ),
            new TableDefinition( "request_user", "request", "User", typeof( RequestUserModel ),
                () => TableFactory <RequestUserTable>.StaticInstance, p => new RequestUserModel ( p ),
                             w => w.Get <RequestUserService>() ),

            new TableDefinition( "request_watcher", "request", "Watcher", typeof( RequestWatcherModel ),
                () => TableFactory <RequestWatcherTable>.StaticInstance, p => new RequestWatcherModel ( p ),
                             w => w.Get <RequestWatcherService>() ),

            new TableDefinition( "request_orderlimit_group", "request", "OrderlimitGroup", typeof( RequestOrderlimitGroupModel ),
                () => TableFactory <RequestOrderlimitGroupTable>.StaticInstance, p => new RequestOrderlimitGroupModel ( p ),
                             w => w.Get <RequestOrderlimitGroupService>() ),

            new TableDefinition( "request_orderlimit_rule", "request", "OrderlimitRule", typeof( RequestOrderlimitRuleModel ),
                () => TableFactory <RequestOrderlimitRuleTable>.StaticInstance, p => new RequestOrderlimitRuleModel ( p ),
                             w => w.Get <RequestOrderlimitRuleService>() ),

            new TableDefinition( "rmd_graphic", "rmd", "Graphic", typeof( RmdGraphicModel ),
                () => TableFactory <RmdGraphicTable>.StaticInstance, p => new RmdGraphicModel ( p ),
                             w => w.Get <RmdGraphicService>()),            

            new TableDefinition( "rmd_media", "rmd", "Media", typeof( RmdMediaModel ),
                () => TableFactory <RmdMediaTable>.StaticInstance, p => new RmdMediaModel ( p ),
                             w => w.Get <RmdMediaService>() ),

            new TableDefinition( "rmd_space", "rmd", "Space", typeof( RmdSpaceModel ),
                () => TableFactory <RmdSpaceTable>.StaticInstance, p => new RmdSpaceModel ( p ),
                             w => w.Get <RmdSpaceService>() ),

            new TableDefinition( "rmd_space_group", "rmd", "SpaceGroup", typeof( RmdSpaceGroupModel ),
                () => TableFactory <RmdSpaceGroupTable>.StaticInstance, p => new RmdSpaceGroupModel ( p ),
                             w => w.Get <RmdSpaceGroupService>() ),

            new TableDefinition( "rmd_theme", "rmd", "Theme", typeof( RmdThemeModel ),
                () => TableFactory <RmdThemeTable>.StaticInstance, p => new RmdThemeModel ( p ),
                             w => w.Get <RmdThemeService>() ),

            new TableDefinition( "shop", "rm", "Shop", typeof( ShopModel ),
                () => TableFactory <ShopTable>.StaticInstance, p => new ShopModel ( p ),
                             w => w.Get <ShopService>() ),

            new TableDefinition( "shop_asset", "rm", "ShopAsset", typeof( ShopAssetModel ),
                () => TableFactory <ShopAssetTable>.StaticInstance, p => new ShopAssetModel ( p ),
                             w => w.Get <ShopAssetService>()),

            new TableDefinition( "shop_contact", "rm", "ShopContact", typeof( ShopContactModel ),
                () => TableFactory <ShopContactTable>.StaticInstance, p => new ShopContactModel ( p ),
                             w => w.Get <ShopContactService>()),

            new TableDefinition( "shop_contact2shop_department", "rm", "ShopContact2shopDepartment", typeof( ShopContact2shopDepartmentModel ),
                () => TableFactory <ShopContact2shopDepartmentTable>.StaticInstance, p => new ShopContact2shopDepartmentModel ( p ),
                             w => w.Get <ShopContact2shopDepartmentService>() ),

            new TableDefinition( "shop_department", "rm", "ShopDepartment", typeof( ShopDepartmentModel ),
                () => TableFactory <ShopDepartmentTable>.StaticInstance, p => new ShopDepartmentModel ( p ),
                             w => w.Get <ShopDepartmentService>()),

            new TableDefinition( "shop_department_assignee", "rm", "ShopDepartmentAssignee", typeof( ShopDepartmentAssigneeModel ),
                () => TableFactory <ShopDepartmentAssigneeTable>.StaticInstance, p => new ShopDepartmentAssigneeModel ( p ),
                             w => w.Get <ShopDepartmentAssigneeService>() ),

            new TableDefinition( "shop_event", "rm", "ShopEvent", typeof( ShopEventModel ),
                () => TableFactory <ShopEventTable>.StaticInstance, p => new ShopEventModel ( p ),
                             w => w.Get <ShopEventService>() ),            

            new TableDefinition( "shop_file", "rm", "ShopFile", typeof( ShopFileModel ),
                () => TableFactory <ShopFileTable>.StaticInstance, p => new ShopFileModel ( p ),
                             w => w.Get <ShopFileService >()),           

            new TableDefinition( "shop_visibility", "rm", "ShopVisibility", typeof( ShopVisibilityModel ),
                () => TableFactory <ShopVisibilityTable>.StaticInstance, p => new ShopVisibilityModel ( p ),
                             w => w.Get <ShopVisibilityService>() ),

            new TableDefinition( "sis", "rm", "Sis", typeof( SisModel ),
                () => TableFactory <SisTable>.StaticInstance, p => new SisModel ( p ),
                             w => w.Get <SisService>()),

            new TableDefinition( "smt_request", "smt", "Request", typeof( SmtRequestModel ),
                () => TableFactory <SmtRequestTable>.StaticInstance, p => new SmtRequestModel(p ),
                             w => w.Get <SmtRequestService>()),

            new TableDefinition( "staff_user", "staff", "StaffUser", typeof( StaffUserModel ),
                () => TableFactory <StaffUserTable>.StaticInstance, p => new StaffUserModel ( p ),
                             w => w.Get <StaffUserService>()),

            new TableDefinition( "staff_user2tenant", "staff", "StaffUser2Tenant", typeof( StaffUser2tenantModel ),
                () => TableFactory <StaffUser2tenantTable>.StaticInstance, p => new StaffUser2tenantModel ( p ),
                             w => w.Get <StaffUser2tenantService>()),

            new TableDefinition( "stock", "", "", typeof( StockModel ),
                () => TableFactory <StockTable>.StaticInstance, p => new StockModel ( p ),
                             w => w.Get <StockService>() ),

            new TableDefinition( "stock_article", "", "", typeof( StockArticleModel ),
                () => TableFactory <StockArticleTable>.StaticInstance, p => new StockArticleModel ( p ),
                             w => w.Get <StockArticleService>() ),

            new TableDefinition( "stock_serial", "", "", typeof( StockSerialModel ),
                () => TableFactory <StockSerialTable>.StaticInstance, p => new StockSerialModel ( p ),
                             w => w.Get <StockSerialService>()), 

            new TableDefinition( "supplier", "rm", "Supplier", typeof( SupplierModel ),
                () => TableFactory <SupplierTable>.StaticInstance, p => new SupplierModel ( p ),
                            w => w.Get <SupplierService>() ),

            new TableDefinition( "ticket_ce", "rm", "TicketCe", typeof( TicketCeModel ),
                () => TableFactory <TicketCeTable>.StaticInstance, p => new TicketCeModel ( p ),
                            w => w.Get <TicketCeService>() ),          

            new TableDefinition( "ticket_field", "ticket", "Field", typeof( TicketFieldModel ),
                () => TableFactory <TicketFieldTable>.StaticInstance, p => new TicketFieldModel ( p ),
                             w => w.Get <TicketFieldService>()),

            new TableDefinition( "ticket_form", "ticket", "Form", typeof( TicketFormModel ),
                () => TableFactory <TicketFormTable>.StaticInstance, p => new TicketFormModel ( p ),
                             w => w.Get <TicketFormService>()),

            new TableDefinition( "ticket_form_data", "ticket", "FormData", typeof( TicketFormDataModel ),
                () => TableFactory <TicketFormDataTable>.StaticInstance, p => new TicketFormDataModel ( p ),
                             w => w.Get <TicketFormDataService>()),

            new TableDefinition( "ticket_form_block", "ticket", "FormBlock", typeof( TicketFormBlockModel ),
                () => TableFactory <TicketFormBlockTable  >.StaticInstance, p => new TicketFormBlockModel   ( p ),
                             w => w.Get <TicketFormBlockService  >() ),

            new TableDefinition( "ticket_form_tab", "ticket", "FormTab", typeof( TicketFormTabModel ),
                () => TableFactory <TicketFormTabTable>.StaticInstance, p => new TicketFormTabModel ( p ),
                             w => w.Get <TicketFormTabService>()),

            new TableDefinition( "ticket_issue", "ticket", "Issue", typeof( TicketIssueModel ),
                () => TableFactory <TicketIssueTable>.StaticInstance, p => new TicketIssueModel ( p ),
                             w => w.Get <TicketIssueService>() ),

            new TableDefinition( "ticket_issue_data", "ticket", "IssueData", typeof( TicketIssueDataModel ), 
                () => TableFactory <TicketIssueDataTable>.StaticInstance, p => new TicketIssueDataModel ( p ),
                             w => w.Get <TicketIssueDataService>()),

            new TableDefinition( "ticket_issue_group", "ticket", "IssueGroup", typeof( TicketIssueGroupModel ),
                () => TableFactory <TicketIssueGroupTable>.StaticInstance, p => new TicketIssueGroupModel ( p ),
                             w => w.Get <TicketIssueGroupService>() ),

            new TableDefinition( "ticket_action", "ticket", "Action", typeof( TicketActionModel ),
                () => TableFactory <TicketActionTable>.StaticInstance, p => new TicketActionModel ( p ),
                             w => w.Get <TicketActionService>() ),

            new TableDefinition( "ticket_list_type_issue", "ticket", "TypeIssue", typeof( TicketListTypeIssueModel ),
                () => TableFactory <TicketListTypeIssueTable>.StaticInstance, p => new TicketListTypeIssueModel ( p ),
                             w => w.Get <TicketListTypeIssueService>() ),

            new TableDefinition( "ticket_status", "ticket", "Status", typeof( TicketStatusModel ),
                () => TableFactory <TicketStatusTable>.StaticInstance, p => new TicketStatusModel ( p ),
                             w => w.Get <TicketStatusService>() ),

            new TableDefinition( "ticket_transition", "ticket", "Transition", typeof( TicketTransitionModel ),
                () => TableFactory <TicketTransitionTable>.StaticInstance, p => new TicketTransitionModel ( p ),
                             w => w.Get <TicketTransitionService>() ),

            new TableDefinition( "ticket_comment", "ticket", "Comment", typeof( TicketCommentModel ),
                () => TableFactory <TicketCommentTable>.StaticInstance, p => new TicketCommentModel ( p ),
                             w => w.Get <TicketCommentService>() ),

            new TableDefinition( "ticket_file", "ticket", "File", typeof( TicketFileModel ),
                () => TableFactory <TicketFileTable  >.StaticInstance, p => new TicketFileModel   ( p ),
                             w => w.Get <TicketFileService > () ),

            new TableDefinition( "ticket_user", "ticket", "User", typeof( TicketUserModel ),
                () => TableFactory <TicketUserTable>.StaticInstance, p => new TicketUserModel ( p ),
                             w => w.Get <TicketUserService>() ),

            new TableDefinition( "ticket_watcher", "ticket", "Watcher", typeof( TicketWatcherModel ),
                () => TableFactory <TicketWatcherTable>.StaticInstance, p => new TicketWatcherModel ( p ),
                             w => w.Get <TicketWatcherService>() ),

            new TableDefinition( "time_list_type_vehicle", "time", "TimeTypeVehicle", typeof( TimeListTypeVehicleModel ),
                () => TableFactory <TimeListTypeVehicleTable>.StaticInstance, p => new TimeListTypeVehicleModel ( p ),
                             w => w.Get <TimeListTypeVehicleService>() ),

            new TableDefinition( "time_record", "time", "TimeRecord", typeof( TimeRecordModel ),
                () => TableFactory <TimeRecordTable>.StaticInstance, p => new TimeRecordModel ( p ),
                             w => w.Get <TimeRecordService>() ),

            new TableDefinition( "time_user", "time", "TimeUser", typeof( TimeUserModel ),
                () => TableFactory <TimeUserTable>.StaticInstance, p => new TimeUserModel ( p ),
                             w => w.Get <TimeUserService>() ),

            new TableDefinition( "time_vehicle", "time", "TimeVehicle", typeof( TimeVehicleModel ),
                () => TableFactory <TimeVehicleTable>.StaticInstance, p => new TimeVehicleModel ( p ),
                             w => w.Get <TimeVehicleService>() ),            

            new TableDefinition( "tourplanner_density", "rm", "TourplannerDensity", typeof( TourplannerDensityModel ),
                () => TableFactory <TourplannerDensityTable>.StaticInstance, p => new TourplannerDensityModel ( p ),
                             w => w.Get <TourplannerDensityService>() ),

            new TableDefinition( "tourplanner_plan", "rm", "TourplannerPlan", typeof( TourplannerPlanModel ),
                () => TableFactory <TourplannerPlanTable>.StaticInstance, p => new TourplannerPlanModel ( p ),
                             w => w.Get <TourplannerPlanService>() ),

            new TableDefinition( "tourplanner_tour", "rm", "TourplannerTour", typeof( TourplannerTourModel ),
                () => TableFactory <TourplannerTourTable>.StaticInstance, p => new TourplannerTourModel ( p ),
                             w => w.Get <TourplannerTourService>() ),

            new TableDefinition( "tourplanner_shop", "rm", "TourplannerShop", typeof( TourplannerShopModel ),
                () => TableFactory <TourplannerShopTable>.StaticInstance, p => new TourplannerShopModel ( p ),
                             w => w.Get <TourplannerShopService>() ),

            new TableDefinition( "tourplanner_startingpoint", "rm", "TourplannerStartingpoint", typeof( TourplannerStartingpointModel ),
                () => TableFactory <TourplannerStartingpointTable>.StaticInstance, p => new TourplannerStartingpointModel ( p ),
                             w => w.Get <TourplannerStartingpointService>() ),

            new TableDefinition( "tourplanner_team", "rm", "TourplannerTeam", typeof( TourplannerTeamModel ),
                () => TableFactory <TourplannerTeamTable>.StaticInstance, p => new TourplannerTeamModel ( p ),
                             w => w.Get <TourplannerTeamService>() ),

            new TableDefinition( "user", "rm", "User", typeof( UserModel ),
                () => TableFactory <UserTable>.StaticInstance, p => new UserModel   ( p ),
                             w => w.Get <UserService>() ),

            new TableDefinition( "user2tenant", "rm", "User2Tenant", typeof( User2tenantModel ),
                () => TableFactory <User2tenantTable>.StaticInstance, p => new User2tenantModel ( p ),
                             w => w.Get <User2tenantService>() ),

            new TableDefinition( "user_address", "rm", "UserAddress", typeof( UserAddressModel ),
                () => TableFactory <UserAddressTable>.StaticInstance, p => new UserAddressModel ( p ),
                             w => w.Get <UserAddressService>()),

            new TableDefinition( "user_role", "rm", "UserRole", typeof( UserRoleModel ),
                () => TableFactory <UserRoleTable>.StaticInstance, p => new UserRoleModel ( p ),
                             w => w.Get <UserRoleService>()),

            new TableDefinition( "user_role_hierarchy", "rm", "UserRoleHierarchy", typeof( UserRoleHierarchyModel ),
                () => TableFactory <UserRoleHierarchyTable>.StaticInstance, p => new UserRoleHierarchyModel( p ),
                             w => w.Get <UserRoleHierarchyService>() ),

            new TableDefinition( "user_visibility", "rm", "UserVisibility", typeof( UserVisibilityModel ),
                () => TableFactory <UserVisibilityTable>.StaticInstance, p => new UserVisibilityModel ( p ),
                             w => w.Get <UserVisibilityService>() ),

            new TableDefinition( "visit", "rm", "Visit", typeof( VisitModel ),
                () => TableFactory <VisitTable>.StaticInstance, p => new VisitModel ( p ),
                             w => w.Get <VisitService>()),

            new TableDefinition( "visit_action", "rm", "VisitAction", typeof( VisitActionModel ),
                () => TableFactory <VisitActionTable>.StaticInstance, p => new VisitActionModel ( p ),
                             w => w.Get <VisitActionService>() ), 

            new TableDefinition( "visit_config", "rm", "VisitConfig", typeof( VisitConfigModel ),
                () => TableFactory <VisitConfigTable>.StaticInstance, p => new VisitConfigModel ( p ),
                             w => w.Get <VisitConfigService>() ),
        } );

        // A cell is chosen by the exact item wrapper type. `HeaderItem<string>` and
        // `HeaderItem2<string>` are different types, so each needs its own entry even though both
        // map to `StringHeaderCell`.
        UnifiedTemplateSelector.Add<HeaderItem<string>>( window_context => new StringHeaderCell( window_context ) );
        // `HeaderItem2<string>` is a second wrapper type closed over `string`, so it is a separate
        // key from `HeaderItem<string>` on the line above. The factory is not run here; it only
        // runs when the selector needs a cell for such an item, and it gets a new `window_context`
        // each time, so no cell instance is shared between the two keys.
        UnifiedTemplateSelector.Add<HeaderItem2<string>>( window_context => new StringHeaderCell( window_context ) );       
        // The same pairing applies to date headers: both header wrappers map to `DateHeaderCell`.
        UnifiedTemplateSelector.Add<HeaderItem<ALVITIA.Framework.DateHeader>>( window_context => new DateHeaderCell( window_context ) );        
        // This is the date header for the `HeaderItem2` wrapper. A list that groups rows by date
        // must wrap its headers with a closed type that matches one of these two registrations
        // exactly, otherwise no `DateHeaderCell` is chosen for them.
        UnifiedTemplateSelector.Add<HeaderItem2<DateHeader>>( window_context => new DateHeaderCell( window_context ) );

        // Each factory receives `window_context` and builds a new cell from it. No cell is created
        // until the selector asks for one.
        UnifiedTemplateSelector.Add<TableItem<UserModel>>( window_context => new UserItemLayout( window_context ) );
        // Rows of the `app_notification` table, declared above in the "app" group with
        // `AppNotificationModel`, are drawn by `AppNotificationItemLayout`. The key uses the same
        // model type given to that table definition, so a list built from that table's models
        // wrapped in `TableItem` finds this cell.
        UnifiedTemplateSelector.Add<TableItem<AppNotificationModel>>( window_context => new AppNotificationItemLayout( window_context ) );
        // `_legal` rows in the "default" group use `LegalModel`, and this maps them to
        // `LegalEntryCell`. `LegalConsentModel`, from the `_legal_consent` table, is a different
        // model type and gets no cell from this key.
        UnifiedTemplateSelector.Add<TableItem<LegalModel>>( window_context => new LegalEntryCell( window_context ) );
        // The key is the wrapper closed over the interface type `IExpression`. Items wrapped with
        // a concrete expression type form a different generic type from this key.
        UnifiedTemplateSelector.Add<NonTableItem<ALVITIA.Expressions.IExpression>>( window_context => new ExpressionItemLayout( window_context ) );      
        // Table rows of `PostoolModel` map here. The header of the same model maps separately
        // further down, so one model type can have different cells depending on the wrapper.
        UnifiedTemplateSelector.Add<TableItem<PostoolModel>>( window_context => new PostoolItemLayout( window_context ) );
        // Product rows from the "product" table map to `ProductItemLayout`. The product type list,
        // `ListTypeProductModel`, is a separate model and is mapped on its own a few lines further
        // on, so the two lists never share a cell.
        UnifiedTemplateSelector.Add<TableItem<ProductModel>>( window_context => new ProductItemLayout( window_context ) );
        // Rows of the "material" table map to `MaterialItemLayout`. As with products, the matching
        // type list has its own key below, so changing this layout does not touch how material
        // types are drawn.
        UnifiedTemplateSelector.Add<TableItem<MaterialModel>>( window_context => new MaterialItemLayout( window_context ) );
        // `ListTypePostoolModel` comes from the "list_type_postool" table. Its sibling type tables
        // for layout and module use other model types and are not reached by this key; only the
        // portlayout type gets its own cell, at the end of this row block.
        UnifiedTemplateSelector.Add<TableItem<ListTypePostoolModel>>( window_context => new ListTypePostoolItemLayout( window_context ) );
        // Product type rows from "list_type_product" use `ListTypeProductItemLayout`. The software
        // product type table, `ListTypeProductSoftwareModel`, is a separate model type and does
        // not match this key.
        UnifiedTemplateSelector.Add<TableItem<ListTypeProductModel>>( window_context => new ListTypeProductItemLayout( window_context ) );
        // Material type rows from "list_type_material" use their own layout, mirroring the product
        // pair above: the data model and its type list each get a separate key.
        UnifiedTemplateSelector.Add<TableItem<ListTypeMaterialModel>>( window_context => new ListTypeMaterialItemLayout( window_context ) );
        // Shop rows from the "shop" table map to `ShopItemLayout`. Related shop tables such as
        // contacts, events, files and departments use their own model types and therefore their
        // own keys, several of which follow directly below.
        UnifiedTemplateSelector.Add<TableItem<ShopModel>>( window_context => new ShopItemLayout( window_context ) );
        // `ShopContactModel` rows from "shop_contact" use their own layout. The link table between
        // contacts and departments has its own model type, `ShopContact2shopDepartmentModel`, and
        // is not matched here.
        UnifiedTemplateSelector.Add<TableItem<ShopContactModel>>( window_context => new ShopContactItemLayout( window_context ) );
        // Shop event rows from "shop_event" are drawn by `ShopEventItemLayout`. The factory builds
        // a fresh layout from `window_context` on every call, the same as each other registration
        // in this list.
        UnifiedTemplateSelector.Add<TableItem<ShopEventModel>>( window_context => new ShopEventItemLayout( window_context ));
        // `ShopFileModel` belongs to the "shop_file" table. It is a different type from
        // `FileModel` of the "file" table and from the queued file items wrapped in `NonTableItem`
        // further down, so each of those needs its own key to be drawn.
        UnifiedTemplateSelector.Add<TableItem<ShopFileModel>>( window_context => new ShopFileItemLayout( window_context ) );
        // `TicketCeModel` comes from the "ticket_ce" table, which is declared in the "rm" group,
        // not in the "ticket" group with the other ticket tables. Its rows use
        // `TicketCeItemLayout`, and its list headers are keyed separately through
        // `TicketCeListHeader` below.
        UnifiedTemplateSelector.Add<TableItem<TicketCeModel>>( window_context => new TicketCeItemLayout( window_context ) );
        // Inquiry rows from the "inquiry" table are drawn by `InquiryEntryCell`. Lists of
        // inquiries that also group rows under headers rely on the `HeaderItem<InquiryListHeader>`
        // entry further down for those header rows.
        UnifiedTemplateSelector.Add<TableItem<InquiryModel>>( window_context => new InquiryEntryCell( window_context ) );
        // `RmdSpaceModel` rows from "rmd_space" in the "rmd" group use `RmdSpaceItemLayout`. The
        // space type list, `ListTypeRmdSpaceModel`, is a different model type and is not matched
        // by this key.
        UnifiedTemplateSelector.Add<TableItem<RmdSpaceModel>>( window_context => new RmdSpaceItemLayout( window_context ) );
        // Competitor rows from the "competitor" table use an entry cell. The four competitor
        // detail tables that follow each have their own model type, so each needs its own line to
        // get a cell.
        UnifiedTemplateSelector.Add<TableItem<CompetitorModel>>( window_context => new CompetitorEntryCell( window_context ) );
        // `CompetitorPostoolModel` rows from "competitor_postool" use
        // `CompetitorPostoolEntryCell`. Because the key is closed over this model type, it does
        // not match `TableItem<CompetitorModel>` items, even though both tables are in the "rm"
        // group.
        UnifiedTemplateSelector.Add<TableItem<CompetitorPostoolModel>>( window_context => new CompetitorPostoolEntryCell( window_context ) );
        // Rows of the "competitor_sis" table map to `CompetitorSisEntryCell`. The matching type
        // list, `ListTypeSisModel`, is a separate model and is not drawn by this cell.
        UnifiedTemplateSelector.Add<TableItem<CompetitorSisModel>>( window_context => new CompetitorSisEntryCell( window_context ) );
        // Shelf share rows of competitors map to `CompetitorShelfshareEntryCell`. The shelf zone
        // type list, `ListTypeCompetitorShelfzoneModel`, is a separate model type and does not
        // reach this cell.
        UnifiedTemplateSelector.Add<TableItem<CompetitorShelfshareModel>>( window_context => new CompetitorShelfshareEntryCell( window_context ) );
        // Pop material rows of competitors, from "competitor_popmaterial", end the competitor
        // block. Its type list, `ListTypeCompetitorPopmaterialModel`, is keyed on no cell in this
        // list.
        UnifiedTemplateSelector.Add<TableItem<CompetitorPopmaterialModel>>( window_context => new CompetitorPopmaterialEntryCell( window_context ) );        
        // Department rows from "shop_department" use `ShopDepartmentItemLayout`. The same model
        // also appears as a header key further down, and the two registrations differ only in the
        // wrapper, `TableItem` here against `HeaderItem` there.
        UnifiedTemplateSelector.Add<TableItem<ShopDepartmentModel>>( window_context => new ShopDepartmentItemLayout( window_context ) );
        // `UserAddressModel` from the "user_address" table maps to its own layout. Rows of
        // `UserModel` itself are drawn through the separate `UserItemLayout` entry near the top of
        // this block.
        UnifiedTemplateSelector.Add<TableItem<UserAddressModel>>( window_context => new UserAddressItemLayout( window_context ) );
        // Rows of "cms_file" use `CmsFileItemLayout`. The parent "cms" table has its own model,
        // `CmsModel`, which this key does not match.
        UnifiedTemplateSelector.Add<TableItem<CmsFileModel>>( window_context => new CmsFileItemLayout( window_context ) );
        // `ListTypePostoolPortlayoutModel` rows from "list_type_postool_portlayout" get their own
        // layout. The key is the full closed generic type, so this mapping does not affect
        // `ListTypePostoolModel` rows, which use the layout registered earlier in this block.
        UnifiedTemplateSelector.Add<TableItem<ListTypePostoolPortlayoutModel>>( window_context => new ListTypePostoolPortlayoutItemLayout( window_context ) );
        // List headers for ticket CE and inquiry lists use dedicated header types, so they do not
        // collide with the string or date header cells.
        UnifiedTemplateSelector.Add<HeaderItem<TicketCeListHeader>>( window_context => new TicketCeListHeaderCell( window_context ) );
        // Inquiry lists use `InquiryListHeader` as the header payload, wrapped in `HeaderItem`,
        // and get `InquiryListHeaderCell`. This pairs with the `TableItem<InquiryModel>` row
        // mapping above, so a grouped inquiry list draws both its rows and its headers with cells
        // defined for inquiries.
        UnifiedTemplateSelector.Add<HeaderItem<InquiryListHeader>>( window_context => new InquiryListHeaderCell( window_context ) );
        // `HeaderItem<PostoolModel>` is a different key from `TableItem<PostoolModel>` above, so
        // headers and rows of posools get different layouts.
        UnifiedTemplateSelector.Add<HeaderItem<PostoolModel>>( window_context => new PostoolHeaderLayout( window_context ) );
        // `Division` is used as a header key on its own, with no row mapping in this list.
        UnifiedTemplateSelector.Add<HeaderItem<Division>>( window_context => new DivisionHeaderCell( window_context ));
        // As with postools, `ShopDepartmentModel` has both a row cell and a header cell, keyed by
        // wrapper type.
        UnifiedTemplateSelector.Add<HeaderItem<ShopDepartmentModel>>( window_context => new ShopDepartmentHeaderCell( window_context ) );
        // Layout renderings are non-table items and are drawn by their own layout.
        UnifiedTemplateSelector.Add<NonTableItem<PostoolLayoutRendering>>( window_context => new PostoolLayoutRenderingItemLayout( window_context ) );        
        // This item type is registered directly rather than through `TableItem`, `HeaderItem` or
        // `NonTableItem`, so the items must be added to lists unwrapped to match.
        UnifiedTemplateSelector.Add<ShopOwnedPostoolItem>( window_context => new ShopOwnedPostoolItemLayout( window_context ) );
        // Passive postool placeholders are non-table items with their own layout, kept apart from
        // stored postool rows.
        UnifiedTemplateSelector.Add<NonTableItem<PassivePostoolPlaceholder>>( window_context => new PassivePostoolPlaceholderItemLayout( window_context ) );
        // Queued files are shown through a non-table wrapper, keeping them apart from the stored
        // file tables.
        UnifiedTemplateSelector.Add<NonTableItem<FileQueued>>( window_context => new FileQueuedEntryCell( window_context ) );
        // Keyed on the interface `IRolloutActionViewModel` inside `NonTableItem`. Items must be
        // wrapped with exactly that type argument to be matched.
        UnifiedTemplateSelector.Add<NonTableItem<IRolloutActionViewModel>>( window_context => new FormActionEntryCell( window_context ) );
        // The dummy checkout action gets its own cell, separate from the action cell above,
        // because `NonTableItem<RolloutDummyCheckoutAction>` is a different key.
        UnifiedTemplateSelector.Add<NonTableItem<RolloutDummyCheckoutAction>>( window_context => new RolloutDummyCheckoutActionEntryCell( window_context ) );
        // These rows come from the "operation_shop" table. `OperationModel` rows from the
        // "operation" table are a different model type and do not match this key, so only shop
        // operation rows get `OperationShopItemLayout`.
        UnifiedTemplateSelector.Add<TableItem<OperationShopModel>>( window_context => new OperationShopItemLayout( window_context ) ) ;
        // Operation rows and their status headers are registered as a pair: `TableItem` for rows
        // and `HeaderItem` for group headers.
        UnifiedTemplateSelector.Add<HeaderItem<OperationHeaderStatus>>( window_context => new OperationHeaderCell( window_context ) ) ;
        // Visit rows from the "visit" table use `VisitItemLayout`. The visit action and visit
        // config tables declared above have their own model types and are not reached through this
        // key.
        UnifiedTemplateSelector.Add<TableItem<VisitModel>>( window_context => new VisitItemLayout( window_context ) ) ;
        // Visits follow the same pairing: rows use `VisitItemLayout` and status headers use
        // `VisitHeaderLayout`.
        UnifiedTemplateSelector.Add<HeaderItem<VisitHeaderStatus>>( window_context => new VisitHeaderLayout( window_context ) ) ;
        // Survey rows from "fms_survey" in the "fms" group use `FmsSurveyItemLayout`. Survey shop
        // and survey user rows are other model types and are not drawn through this key.
        UnifiedTemplateSelector.Add<TableItem<FmsSurveyModel>>( window_context => new FmsSurveyItemLayout( window_context ) );
        // Survey action rows from "fms_survey_action" get their own layout, distinct from the
        // survey row layout above, because the key is closed over a different model type.
        UnifiedTemplateSelector.Add<TableItem<FmsSurveyActionModel>>( window_context => new FmsSurveyActionItemLayout( window_context ) );
        // Survey types use an entry cell rather than an item layout, the same mapping style as the
        // competitor and legal entries.
        UnifiedTemplateSelector.Add<TableItem<FmsListTypeSurveyModel>>( window_context => new FmsTypeSurveyCell( window_context ) );        
        // Stored time records from the "time_record" table are drawn by `TimeRecordEntryCell`. The
        // time user and vehicle tables use other model types and do not match this key.
        UnifiedTemplateSelector.Add<TableItem<TimeRecordModel>>( window_context => new TimeRecordEntryCell( window_context ) );
        // `TimeVirtualRecord` is a non-table item, so it is wrapped in `NonTableItem` while stored
        // time records use `TableItem`. Each needs its own cell.
        UnifiedTemplateSelector.Add<NonTableItem<TimeVirtualRecord>>( window_context => new TimeVirtualRecordEntryCell( window_context ) );
        // Request issues and ticket issues are separate model types, so each has its own entry
        // even though the two tables are declared in parallel above.
        UnifiedTemplateSelector.Add<TableItem<RequestIssueModel>>( window_context => new RequestEntryCell( window_context ) );
        // `TicketIssueModel` rows use `TicketEntryCell`, paired with `RequestEntryCell` for
        // request issues on the line above. Changing one of these cells leaves the other list's
        // rows as they are.
        UnifiedTemplateSelector.Add<TableItem<TicketIssueModel>>( window_context => new TicketEntryCell( window_context ) );
    }

    /// <summary>
    /// Hooks the wrapper's internal log queue up to the console queue and the app log. Call it
    /// after the wrapper exists; calling it again replaces the earlier handler rather than adding a
    /// second one.
    /// </summary>
    public static void LogWrapperMessages( Wrapper wrapper )
    {            
        // The handler captures `wrapper`, so `DumpLogMessages` always reads from the instance
        // passed to this method. Replacing `LogMessageReceived` elsewhere silently stops both the
        // console and the log forwarding.
        wrapper.LogMessageReceived = () =>
        {
            // Whatever this call returns is formatted as one batch. When it returns no messages,
            // the loop is skipped and an empty string is still enqueued and logged below.
            var messages = wrapper.DumpLogMessages();

            // A single builder collects the whole batch, so one dump produces exactly one console
            // entry and one log entry, however many messages it holds.
            var stringBuilder = new System.Text.StringBuilder();

            // `foreach` calls `GetEnumerator` on the result, so if `DumpLogMessages` returned null
            // this line would throw a `NullReferenceException`. That exception would leave the
            // handler before anything was enqueued or logged, and it would surface at whoever
            // invoked `LogMessageReceived`, including the first call at the end of this method.
            foreach( var message in messages )
            {
                // Each message becomes one line in the form `Wrapper.LogMessages: [Level] Text`.
                // The prefix lets these lines be told apart from the app's own log output.
                stringBuilder.Append( "Wrapper.LogMessages: [" );
                // `Level` is appended through its `ToString` form, so an enum prints by its member
                // name.
                stringBuilder.Append( message.Level );
                // The closing bracket and a single space separate the level from the text. For
                // example, a message whose level prints as Warning and whose text is disk low
                // becomes `Wrapper.LogMessages: [Warning] disk low` followed by a newline.
                stringBuilder.Append( "] " );
                // The text is appended as is: `StringBuilder.Append` adds nothing for a null
                // value, so such a message still yields a line that ends right after `] `. Line
                // breaks inside the text are not escaped, so one message can spread over several
                // lines of the batch.
                stringBuilder.Append( message.Text );
                // Every line, including the last, ends with the platform newline, so the combined
                // text always ends in a line break when there is at least one message.
                stringBuilder.Append( System.Environment.NewLine );
            }
            
            // The same formatted text goes to two sinks. `ToString` is called once here and again
            // for the log, so two equal strings are built. If one shared value is wanted, build it
            // once and reuse it.
            QueuedConsoleOutput.Enqueue( stringBuilder.ToString() );
        
            // This runs after the console enqueue. If logging throws, the console output has
            // already been queued.
            Log.Information( stringBuilder.ToString() );
        };

        // Running the handler once right after attaching it flushes any messages that were queued
        // before this method ran. Without this call they would stay pending until the next message
        // arrives.
        wrapper.LogMessageReceived();
    }
}
