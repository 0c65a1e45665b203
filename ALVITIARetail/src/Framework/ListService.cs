/*
 * Serves named option lists and configuration values that are read from the list table. Each
 * public property turns an enum member's name into a list name and passes it to _registerList,
 * which returns a cached LazyCommonList. Its CommonList is built on first read, sorted by ID, key
 * or value, and may start with an empty entry. GetConfigValue keeps its own lock-guarded map of
 * key-ordered lists and falls back to a caller default. RefreshLists sets a static flag and raises
 * a static event; each CommonList built so far reloads on that event, and any built after the flag
 * is set loads at once in its constructor.
 */
using System;
using System.Collections.Generic;
using ALVITIA.Models;
using System.Linq;
using ALVITIA.SQLite;
using ALVITIA.Standard;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Bound to ListModel through the generic base; CommonList.RefreshList queries rows through
    /// this service's GetBy, filtering on list_name and then on in_app == 1.
    /// </summary>
    public sealed class ListService : AbstractService<ListModel>
    {
        /// <summary>
        /// Keyed by list name and used by every list property. It is separate from _config_lists,
        /// so a name read both through a property and through GetConfigValue yields two independent
        /// lists, each loading and refreshing on its own.
        /// </summary>
        private readonly AtomicCache<string, LazyCommonList> _registeredLists = AtomicCache.Create<string, LazyCommonList>();

        /// <summary>
        /// Static and shared by every ListService. RefreshLists sets it before raising the event. A
        /// CommonList constructed while it is true loads its rows immediately; otherwise the list
        /// stays empty until the next RefreshLists call. Nothing here resets it to false.
        /// </summary>
        public static bool IsRefreshedOnce = false;

        /// <summary>
        /// Raised by RefreshLists with a null sender. Each CommonList adds a handler in its
        /// constructor, so one raise reloads every list built so far. CommonList adds handlers but
        /// never removes them.
        /// </summary>
        public static EventHandler<EventArgs> OnRefreshLists = Events.Empty;

        /// <summary>
        /// Guards only the _config_lists dictionary; the value lookup in GetConfigValue runs after
        /// the lock is released.
        /// </summary>
        private object _config_lock = new object();
        /// <summary>
        /// Lists created by GetConfigValue, always ordered by key and never given an empty entry.
        /// </summary>
        private Dictionary<string, LazyCommonList> _config_lists = new Dictionary<string, LazyCommonList>();

        /// <summary>
        /// Each member's ToString text is the exact list_name queried in the table, so renaming a
        /// member changes which rows load.
        /// </summary>
        private enum FrameworkCommonListName
        {
            LEGAL_TYPE,
            USER_TEAM
        }

        /// <summary>
        /// Same rule as the framework names: each member's text is a list_name value in the table.
        /// Members are only used by name, never by numeric value, so their order has no effect.
        /// </summary>
        private enum RetailCommonListName
        {
            SHOP_STATUS,
            PRODUCT_STATUS,
            MATERIAL_STATUS,
            POSTOOL_STATUS,
            POSTOOL_PORT,
            POSTOOL_LOCATION,
            POSTOOL_PRIO,
            TYPE_POSTOOL_LOCATION,
            POSTOOL_CONFIGURATION_PANEL,
            POSTOOL_CONFIGURATION_HEADER,
            POSTOOL_CONFIGURATION_SIGNAGEPOLE,
            RMD_SPACE_STATUS,
            RMD_SPACE_SHAPE,
            RMD_SPACE_LOCATION,
            RMD_SPACE_LOCATION_SUB,
            RMD_SPACE_POSITION,
            RMD_SPACE_POSITION_SUB,
            RMD_MATERIAL,
            RMD_SPACE_INSTALLATION_BY,
            INQUIRY_TYPE,
            INQUIRY_STATUS,
            POSTOOL_GUIDELINE_STATUS,
            SHOP_ASSET_TYPE,
            RMD_SPACE_TYPE_MATERIAL_REQUIREMENT,
            TICKET_ACTION,
            TICKET_IM_TODO,
            TICKET_CE_TODO,
            TICKET_STATUS,
            TICKET_CE_STATUS,
            TICKET_PRIORITY,
            TICKET_IM_PRIORITY,
            TICKET_IM_ASSIGNED_TO,
            TICKET_IM_CATEGORY,
            TICKET_CE_PRIORITY,
            TICKET_CE_ASSIGNED_TO,
            TICKET_CE_CATEGORY,
            TICKET_DESCRIPTION,
            SHOP_FLOOR_LEVEL,
            SHOP_DEPARTMENT_CHARACTER,
            SHOP_DEPARTMENT_LOCATION,
            SHOP_EVENT_CATEGORY,
            USER_ADDRESS_TYPE,
            TICKET_TODO_DESCRIPTION_AUTOTEXT_IM,
            TICKET_TODO_DESCRIPTION_AUTOTEXT_CE,
            TICKET_TODO_DESCRIPTION_AUTOTEXT_CE_PICKUP,
            TICKET_TODO_DESCRIPTION_AUTOTEXT_CE_REALIGNPICK,
            TICKET_TALLEREL_TODO,
            TICKET_TALLEREL_STATUS,
            TICKET_TALLEREL_PRIORITY,
            TICKET_TALLEREL_ASSIGNED_TO,
            COMPETITOR_SIS_CUSTOMER_EFFECT,
            COMPETITOR_SIS_CUSTOMER_MAGNET,
            COMPETITOR_SIS_VISIBILITY,            
            COMPETITOR_SIS_PROS,
            COMPETITOR_SIS_CONS,
            COMPETITOR_SIS_INNOVATION,
            COMPETITOR_SIS_ALARM,
            COMPETITOR_SIS_LOCATION_FROM_ENTRY,
            COMPETITOR_LOCATION_SCORE,
            STOCK_SERIAL_CONDITION,
            POSTOOL_ALARM_GALVIREN,
            //Relations und Funktion Ansprechpartner  
            SHOP_CONTACT_TYPE_SHOP,
            SHOP_CONTACT_TYPE_DEPARTMENT,
            SHOP_CONTACT_TITLE,
            //GALVIREN Datenübermittlung
            SHOP_MAPPING_CITYCLUSTER,
            SHOP_MAPPING_LOCATION,            
            SHOP_MAPPING_SHAREOFSHELF,            
            SHOP_MAPPING_SHOPSIZE,
            SHOP_MAPPING_INHOUSESHARE,
            //Dialogfeld Grade
            SHOP_DIALOGFELD_GRADE,
            GALVIREN_VERSION
        }

        private enum VisitCommonListName
        {
            VISIT_TYPE
        }

        /// <summary>
        /// Legal types are sorted by list_key. With_empty is left at its default of false, so no
        /// blank entry is added.
        /// </summary>
        public LazyCommonList ListLegalType => _registerList(FrameworkCommonListName.LEGAL_TYPE.ToString(), CommonListOrder.KEY);
        /// <summary>
        /// User teams are sorted by row id.
        /// </summary>
        public LazyCommonList ListUserTeam => _registerList(FrameworkCommonListName.USER_TEAM.ToString(), CommonListOrder.ID);
        
        /// <summary>
        /// Nothing is read from the database here. The factory only wraps a CommonList that is
        /// constructed on the first lookup, count or enumeration, and that loads at that point only
        /// if lists were already refreshed. The cache key is list_name alone, so order and
        /// with_empty do not tell entries apart.
        /// </summary>
        private LazyCommonList _registerList(string list_name, CommonListOrder order, bool with_empty = false)
        {
            return _registeredLists.Get(
                _wrapper,
                list_name,
                () => new LazyCommonList(_wrapper, list_name, order, with_empty)
            );
        }

        /// <summary>
        /// The flag is set before the event is raised, so any CommonList constructed from this
        /// point loads itself in its constructor. Calling this again reloads every subscribed list:
        /// each clears its entries and reinserts the current in_app rows.
        /// </summary>
        public static void RefreshLists()
        {
            IsRefreshedOnce = true;
            OnRefreshLists?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Returns the value stored under list_key in the list named list_name, or
        /// list_value_default when the key is absent. A null default becomes string.Empty. For
        /// example, with the key missing and a default of "3" the result is "3"; with a null
        /// default it is "". If RefreshLists has not yet run when the list is first read, that list
        /// is empty, so the default comes back even when the table holds the key.
        /// </summary>
        public string GetConfigValue(string list_name, OptionKey list_key, string list_value_default)
        {
            // Each request is logged, default included, before any lookup.
            Log.State("Require List: list_name = " + list_name + ", list_key = " + list_key.ToString() + ", list_value = " + list_value_default);
            //Read the config values from the local Table
            LazyCommonList _config_lazycommonlist = null;
            //Fill the Hash Table
            lock (_config_lock)
            {
                // The check and the insert run under one lock, so two concurrent callers asking
                // for a new name do not each store their own list.
                if (!_config_lists.TryGetValue(list_name, out _config_lazycommonlist))
                {
                    _config_lazycommonlist = new LazyCommonList(_wrapper, list_name, CommonListOrder.KEY, false);
                    _config_lists[list_name] = _config_lazycommonlist;                    
                }
            }
            string list_value;
            // The first lookup on a new list constructs its CommonList. That CommonList subscribes
            // to OnRefreshLists and loads rows only if IsRefreshedOnce is already set.
            if (!_config_lazycommonlist.TryGetValue(list_key, out list_value))
            {
                list_value = list_value_default;
                // A found value is returned as stored; only the fallback path turns a null default
                // into string.Empty.
                if (list_value_default == null)
                    return string.Empty;
            }
            return list_value;
        }


        /// <summary>
        /// Shop statuses are sorted by row id, with no blank entry.
        /// </summary>
        public LazyCommonList ListShopStatus => _registerList(RetailCommonListName.SHOP_STATUS.ToString(), CommonListOrder.ID);
        public LazyCommonList ListProductStatus => _registerList(RetailCommonListName.PRODUCT_STATUS.ToString(), CommonListOrder.ID);
        public LazyCommonList ListMaterialStatus => _registerList(RetailCommonListName.MATERIAL_STATUS.ToString(), CommonListOrder.ID);
        public LazyCommonList ListPostoolStatus => _registerList(RetailCommonListName.POSTOOL_STATUS.ToString(), CommonListOrder.ID);
        /// <summary>
        /// VALUE order sorts rows by list_value, so entries come in value order rather than id
        /// order.
        /// </summary>
        public LazyCommonList ListPostoolPort => _registerList(RetailCommonListName.POSTOOL_PORT.ToString(), CommonListOrder.VALUE);
        /// <summary>
        /// Because with_empty is true, RefreshList first inserts OptionKey.Empty with
        /// Option.EmptyTitle and then the sorted rows, so a blank choice is inserted first.
        /// </summary>
        public LazyCommonList ListPostoolLocation => _registerList(RetailCommonListName.POSTOOL_LOCATION.ToString(), CommonListOrder.VALUE, true);
        public LazyCommonList ListPostoolPrio => _registerList(RetailCommonListName.POSTOOL_PRIO.ToString(), CommonListOrder.VALUE);
        public LazyCommonList ListTypePostoolLocation => _registerList(RetailCommonListName.TYPE_POSTOOL_LOCATION.ToString(), CommonListOrder.ID);
        public LazyCommonList ListConfigurationPanel => _registerList(RetailCommonListName.POSTOOL_CONFIGURATION_PANEL.ToString(), CommonListOrder.VALUE);
        public LazyCommonList ListConfigurationHeader => _registerList(RetailCommonListName.POSTOOL_CONFIGURATION_HEADER.ToString(), CommonListOrder.VALUE);
        public LazyCommonList ListConfigurationSignagepole => _registerList(RetailCommonListName.POSTOOL_CONFIGURATION_SIGNAGEPOLE.ToString(), CommonListOrder.VALUE);
        public LazyCommonList ListRmdSpaceStatus => _registerList(RetailCommonListName.RMD_SPACE_STATUS.ToString(), CommonListOrder.VALUE);
        public LazyCommonList ListRmdSpaceShape => _registerList(RetailCommonListName.RMD_SPACE_SHAPE.ToString(), CommonListOrder.ID);
        public LazyCommonList ListRmdSpaceLocation => _registerList(RetailCommonListName.RMD_SPACE_LOCATION.ToString(), CommonListOrder.VALUE, true);
        public LazyCommonList ListRmdSpaceLocationSub => _registerList(RetailCommonListName.RMD_SPACE_LOCATION_SUB.ToString(), CommonListOrder.VALUE);
        public LazyCommonList ListRmdSpacePosition => _registerList(RetailCommonListName.RMD_SPACE_POSITION.ToString(), CommonListOrder.VALUE);
        public LazyCommonList ListRmdSpacePositionSub => _registerList(RetailCommonListName.RMD_SPACE_POSITION_SUB.ToString(), CommonListOrder.VALUE);
        public LazyCommonList ListRmdMaterial => _registerList(RetailCommonListName.RMD_MATERIAL.ToString(), CommonListOrder.VALUE);
        public LazyCommonList ListRmdSpaceInstallationBy => _registerList(RetailCommonListName.RMD_SPACE_INSTALLATION_BY.ToString(), CommonListOrder.VALUE);
        public LazyCommonList ListInquiryType => _registerList(RetailCommonListName.INQUIRY_TYPE.ToString(), CommonListOrder.ID);
        public LazyCommonList ListInquiryStatus => _registerList(RetailCommonListName.INQUIRY_STATUS.ToString(), CommonListOrder.ID);
        public LazyCommonList ListPostoolGuidelineStatus => _registerList(RetailCommonListName.POSTOOL_GUIDELINE_STATUS.ToString(), CommonListOrder.ID);
        public LazyCommonList ListShopAssetType => _registerList(RetailCommonListName.SHOP_ASSET_TYPE.ToString(), CommonListOrder.ID);
        /// <summary>
        /// Material requirements put the empty entry first, followed by rows sorted by id.
        /// </summary>
        public LazyCommonList ListRmdSpaceTypeMaterialRequirement => _registerList(RetailCommonListName.RMD_SPACE_TYPE_MATERIAL_REQUIREMENT.ToString(), CommonListOrder.ID, true);
        public LazyCommonList ListTicketAction => _registerList(RetailCommonListName.TICKET_ACTION.ToString(), CommonListOrder.ID, true);
        public LazyCommonList ListTicketImTodo => _registerList(RetailCommonListName.TICKET_IM_TODO.ToString(), CommonListOrder.ID, true);
        public LazyCommonList ListTicketCeTodo => _registerList(RetailCommonListName.TICKET_CE_TODO.ToString(), CommonListOrder.ID, true);
        /// <summary>
        /// The status, priority and assignment lists from here on have no empty entry. Each one is
        /// sorted by id, except the category lists, which are sorted by value.
        /// </summary>
        public LazyCommonList ListTicketStatus => _registerList(RetailCommonListName.TICKET_STATUS.ToString(), CommonListOrder.ID);
        public LazyCommonList ListTicketCeStatus => _registerList(RetailCommonListName.TICKET_CE_STATUS.ToString(), CommonListOrder.ID);
        public LazyCommonList ListTicketPriority => _registerList(RetailCommonListName.TICKET_PRIORITY.ToString(), CommonListOrder.ID);
        public LazyCommonList ListTicketImPriority => _registerList(RetailCommonListName.TICKET_IM_PRIORITY.ToString(), CommonListOrder.ID);
        public LazyCommonList ListTicketImAssignedTo => _registerList(RetailCommonListName.TICKET_IM_ASSIGNED_TO.ToString(), CommonListOrder.ID);
        public LazyCommonList ListTicketImCategory => _registerList(RetailCommonListName.TICKET_IM_CATEGORY.ToString(), CommonListOrder.VALUE);
        public LazyCommonList ListTicketCePriority => _registerList(RetailCommonListName.TICKET_CE_PRIORITY.ToString(), CommonListOrder.ID);
        public LazyCommonList ListTicketCeAssignedTo => _registerList(RetailCommonListName.TICKET_CE_ASSIGNED_TO.ToString(), CommonListOrder.ID);
        public LazyCommonList ListTicketCeCategory => _registerList(RetailCommonListName.TICKET_CE_CATEGORY.ToString(), CommonListOrder.VALUE);
        public LazyCommonList ListTicketDescription => _registerList(RetailCommonListName.TICKET_DESCRIPTION.ToString(), CommonListOrder.ID);
        public LazyCommonList ListShopFloorLevel => _registerList(RetailCommonListName.SHOP_FLOOR_LEVEL.ToString(), CommonListOrder.ID);
        public LazyCommonList ListShopDepartmentCharacter => _registerList(RetailCommonListName.SHOP_DEPARTMENT_CHARACTER.ToString(), CommonListOrder.ID);
        public LazyCommonList ListShopDepartmentLocation => _registerList(RetailCommonListName.SHOP_DEPARTMENT_LOCATION.ToString(), CommonListOrder.ID);
        /// <summary>
        /// Passing false explicitly matches the default, so this list has no empty entry.
        /// </summary>
        public LazyCommonList ListShopEventCategory => _registerList(RetailCommonListName.SHOP_EVENT_CATEGORY.ToString(), CommonListOrder.ID, false);
        /// <summary>
        /// Address types and the four autotext lists that follow start with the empty entry and
        /// then rows sorted by id.
        /// </summary>
        public LazyCommonList ListUserAddressType => _registerList(RetailCommonListName.USER_ADDRESS_TYPE.ToString(), CommonListOrder.ID, true);
        public LazyCommonList ListTicketTodoDescriptionAutotextIm => _registerList(RetailCommonListName.TICKET_TODO_DESCRIPTION_AUTOTEXT_IM.ToString(), CommonListOrder.ID, true);
        public LazyCommonList ListTicketTodoDescriptionAutotextCe => _registerList(RetailCommonListName.TICKET_TODO_DESCRIPTION_AUTOTEXT_CE.ToString(), CommonListOrder.ID, true);
        public LazyCommonList ListTicketTodoDescriptionAutotextCePickup => _registerList(RetailCommonListName.TICKET_TODO_DESCRIPTION_AUTOTEXT_CE_PICKUP.ToString(), CommonListOrder.ID, true);
        public LazyCommonList ListTicketTodoDescriptionAutotextCeRealignpick => _registerList(RetailCommonListName.TICKET_TODO_DESCRIPTION_AUTOTEXT_CE_REALIGNPICK.ToString(), CommonListOrder.ID, true);
        public LazyCommonList ListTicketTallerelTodo => _registerList(RetailCommonListName.TICKET_TALLEREL_TODO.ToString(), CommonListOrder.ID, true);
        public LazyCommonList ListTicketTallerelStatus => _registerList(RetailCommonListName.TICKET_TALLEREL_STATUS.ToString(), CommonListOrder.ID);
        public LazyCommonList ListTicketTallerelPriority => _registerList(RetailCommonListName.TICKET_TALLEREL_PRIORITY.ToString(), CommonListOrder.ID);
        public LazyCommonList ListTicketTallerelAssignedTo => _registerList(RetailCommonListName.TICKET_TALLEREL_ASSIGNED_TO.ToString(), CommonListOrder.ID);
        /// <summary>
        /// Competitor lists are sorted by row id. Their order here differs from the enum order,
        /// which has no effect because each property names its member.
        /// </summary>
        public LazyCommonList ListCompetitorSisCustomerEffect => _registerList(RetailCommonListName.COMPETITOR_SIS_CUSTOMER_EFFECT.ToString(), CommonListOrder.ID);
        public LazyCommonList ListCompetitorSisCustomerMagnet => _registerList(RetailCommonListName.COMPETITOR_SIS_CUSTOMER_MAGNET.ToString(), CommonListOrder.ID);
        public LazyCommonList ListCompetitorSisVisibility => _registerList(RetailCommonListName.COMPETITOR_SIS_VISIBILITY.ToString(), CommonListOrder.ID);        
        public LazyCommonList ListCompetitorSisInnovation => _registerList(RetailCommonListName.COMPETITOR_SIS_INNOVATION.ToString(), CommonListOrder.ID);
        public LazyCommonList ListCompetitorSisPros => _registerList(RetailCommonListName.COMPETITOR_SIS_PROS.ToString(), CommonListOrder.ID);
        public LazyCommonList ListCompetitorSisCons => _registerList(RetailCommonListName.COMPETITOR_SIS_CONS.ToString(), CommonListOrder.ID);
        public LazyCommonList ListCompetitorSisAlarm => _registerList(RetailCommonListName.COMPETITOR_SIS_ALARM.ToString(), CommonListOrder.ID);
        /// <summary>
        /// Location score is the only competitor list that starts with an empty entry.
        /// </summary>
        public LazyCommonList ListCompetitorLocationScore => _registerList(RetailCommonListName.COMPETITOR_LOCATION_SCORE.ToString(), CommonListOrder.ID, true);
        public LazyCommonList ListCompetitorSisLocationFromEntry => _registerList(RetailCommonListName.COMPETITOR_SIS_LOCATION_FROM_ENTRY.ToString(), CommonListOrder.ID);
        /// <summary>
        /// Stock serial conditions and the alarm list below are sorted by list_key, with no empty
        /// entry.
        /// </summary>
        public LazyCommonList ListStockSerialCondition => _registerList(RetailCommonListName.STOCK_SERIAL_CONDITION.ToString(), CommonListOrder.KEY);
        public LazyCommonList ListPostoolAlarmGalviren => _registerList(RetailCommonListName.POSTOOL_ALARM_GALVIREN.ToString(), CommonListOrder.KEY);
        //Relations und Funktion Ansprechpartner
        public LazyCommonList ListShopContactTypeShop => _registerList(RetailCommonListName.SHOP_CONTACT_TYPE_SHOP.ToString(), CommonListOrder.VALUE);
        public LazyCommonList ListShopContactTypeDepartment => _registerList(RetailCommonListName.SHOP_CONTACT_TYPE_DEPARTMENT.ToString(), CommonListOrder.VALUE);
        public LazyCommonList ListShopContactTitle => _registerList(RetailCommonListName.SHOP_CONTACT_TITLE.ToString(), CommonListOrder.VALUE);
        //GALVIREN Datenübermittlung
        public LazyCommonList ListShopMappingCitycluster => _registerList(RetailCommonListName.SHOP_MAPPING_CITYCLUSTER.ToString(), CommonListOrder.VALUE, true);
        public LazyCommonList ListShopMappingLocation => _registerList(RetailCommonListName.SHOP_MAPPING_LOCATION.ToString(), CommonListOrder.VALUE, true);
        public LazyCommonList ListShopMappingShareOfShelf => _registerList(RetailCommonListName.SHOP_MAPPING_SHAREOFSHELF.ToString(), CommonListOrder.VALUE, true);
        public LazyCommonList ListShopMappingShopsize => _registerList(RetailCommonListName.SHOP_MAPPING_SHOPSIZE.ToString(), CommonListOrder.VALUE, true);
        public LazyCommonList ListShopMappingInhouseshare => _registerList(RetailCommonListName.SHOP_MAPPING_INHOUSESHARE.ToString(), CommonListOrder.VALUE, true);
        //Dialogfeld Grade
        public LazyCommonList ListShopDialogfeldGrade => _registerList(RetailCommonListName.SHOP_DIALOGFELD_GRADE.ToString(), CommonListOrder.VALUE, true);
        public LazyCommonList ListGalvirenVersion => _registerList(RetailCommonListName.GALVIREN_VERSION.ToString(), CommonListOrder.VALUE, true);

        /// <summary>
        /// Visit types are sorted by list_key, with no empty entry.
        /// </summary>
        public LazyCommonList ListVisitType => _registerList(VisitCommonListName.VISIT_TYPE.ToString(), CommonListOrder.KEY);
    }
}
