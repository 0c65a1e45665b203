namespace ALVITIA.Assets
{
    /// <summary>
    /// Name-to-code tables of the icon fonts ("name code" a line, code in hex), for the icon names
    /// the app uses. A name missing here is taken as a code itself (FontIcon.SetIconName).
    /// </summary>
    public static class IconFonts
    {
        public static class MaterialIconsRegular
        {
            public const string CodePoints =
                "access_alarm e190\n" +
                "access_time e192\n" +
                "add e145\n" +
                "add_circle e147\n" +
                "add_circle_outline e148\n" +
                "adjust e39e\n" +
                "arrow_back e5c4\n" +
                "arrow_downward e5db\n" +
                "arrow_drop_down e5c5\n" +
                "arrow_upward e5d8\n" +
                "aspect_ratio e85b\n" +
                "assignment e85d\n" +
                "attach_file e226\n" +
                "book e865\n" +
                "build e869\n" +
                "business e0af\n" +
                "camera_alt e3b0\n" +
                "camera_roll e3b3\n" +
                "cancel e5c9\n" +
                "check e5ca\n" +
                "check_box e834\n" +
                "check_box_outline_blank e835\n" +
                "chevron_left e5cb\n" +
                "clear e14c\n" +
                "close e5cd\n" +
                "cloud e2bd\n" +
                "cloud_done e2bf\n" +
                "cloud_download e2c0\n" +
                "cloud_queue e2c2\n" +
                "cloud_upload e2c3\n" +
                "code e86f\n" +
                "content_copy e14d\n" +
                "content_cut e14e\n" +
                "content_paste e14f\n" +
                "create e150\n" +
                "delete e872\n" +
                "devices_other e337\n" +
                "directions e52e\n" +
                "directions_car e531\n" +
                "directions_walk e536\n" +
                "done e876\n" +
                "edit e3c9\n" +
                "email e0be\n" +
                "ev_station e56d\n" +
                "event e878\n" +
                "event_available e614\n" +
                "event_busy e615\n" +
                "event_note e616\n" +
                "exit_to_app e879\n" +
                "expand_less e5ce\n" +
                "expand_more e5cf\n" +
                "fast_forward e01f\n" +
                "feedback e87f\n" +
                "file_upload e2c6\n" +
                "fitness_center eb43\n" +
                "flash_auto e3e5\n" +
                "flash_off e3e6\n" +
                "flash_on e3e7\n" +
                "flight e539\n" +
                "folder e2c7\n" +
                "folder_open e2c8\n" +
                "format_align_left e236\n" +
                "format_list_numbered e242\n" +
                "format_shapes e25e\n" +
                "gesture e155\n" +
                "group e7ef\n" +
                "healing e3f3\n" +
                "help_outline e8fd\n" +
                "home e88a\n" +
                "hotel e53a\n" +
                "important_devices e912\n" +
                "info_outline e88f\n" +
                "layers e53b\n" +
                "lens e3fa\n" +
                "link e157\n" +
                "list e896\n" +
                "local_offer e54e\n" +
                "local_parking e54f\n" +
                "local_phone e551\n" +
                "local_shipping e558\n" +
                "location_city e7f1\n" +
                "lock e897\n" +
                "lock_open e898\n" +
                "menu e5d2\n" +
                "mode_edit e254\n" +
                "mood e7f2\n" +
                "mood_bad e7f3\n" +
                "nfc e1bb\n" +
                "notifications_active e7f7\n" +
                "notifications_none e7f5\n" +
                "open_in_browser e89d\n" +
                "pages e7f9\n" +
                "panorama_fish_eye e40c\n" +
                "person e7fd\n" +
                "phone e0cd\n" +
                "photo_camera e412\n" +
                "picture_in_picture e8aa\n" +
                "pool eb48\n" +
                "power e63c\n" +
                "power_settings_new e8ac\n" +
                "radio_button_checked e837\n" +
                "radio_button_unchecked e836\n" +
                "receipt e8b0\n" +
                "refresh e5d5\n" +
                "remove e15b\n" +
                "remove_circle e15c\n" +
                "repeat e040\n" +
                "report e160\n" +
                "restaurant e56c\n" +
                "room e8b4\n" +
                "save e161\n" +
                "sd_storage e1c2\n" +
                "search e8b6\n" +
                "settings e8b8\n" +
                "settings_input_component e8c0\n" +
                "shop e8c9\n" +
                "star e838\n" +
                "store_mall_directory e563\n" +
                "subdirectory_arrow_right e5da\n" +
                "swap_calls e0d7\n" +
                "swap_vert e8d5\n" +
                "switch_camera e41e\n" +
                "sync e627\n" +
                "sync_problem e629\n" +
                "tablet_mac e331\n" +
                "text_fields e262\n" +
                "time_to_leave e62c\n" +
                "timeline e922\n" +
                "timer e425\n" +
                "today e8df\n" +
                "transfer_within_a_station e572\n" +
                "trending_up e8e5\n" +
                "view_quilt e8f1\n" +
                "visibility e8f4\n" +
                "visibility_off e8f5\n" +
                "vpn_key e0da\n" +
                "wallpaper e1bc\n" +
                "web_asset e069\n" +
                "wifi_tethering e1e2\n" +
                "";
        }

        /// <summary>
        /// The Material Design Icons webfont; its codes are not held here, so its icons are
        /// given by code.
        /// </summary>
        public static class MaterialDesignIcons
        {
            public const string CodePoints = "";
        }
    }
}
