#pragma warning disable 1591

namespace Ixnezo.Droid {
	
	
	/// <summary>
	///   Auto-generated Resource designer
	/// </summary>
	public partial class Resource {
		
		public partial class Id {
			
			public const int CancelButton = 2131231057;
			
			public const int ConnectingSpinner = 2131231058;
			
			public const int EmailDescription = 2131231059;
			
			public const int OpenEmailButton = 2131231060;
			
			public const int ShowProfileButton = 2131231061;
			
			public const int activity_connector_connecting = 2131231062;
			
			public const int bottomTextView = 2131231063;
			
			public const int browserLoadScreen = 2131231064;
			
			public const int browserLoader = 2131231065;
			
			public const int browserOverflowMenu = 2131231066;
			
			public const int btnNFC = 2131231067;
			
			public const int btnQRCode = 2131231068;
			
			public const int connector_btnIxnezo = 2131231069;
			
			public const int error_message = 2131231070;
			
			public const int infoImage = 2131231071;
			
			public const int progressBar = 2131231072;
			
			public const int relativeLayout2 = 2131231073;
			
			public const int scan_fragment = 2131231074;
			
			public const int signOrSeperatorText = 2131231075;
			
			public const int texture = 2131231076;
			
			public const int topTextView = 2131231077;
			
			public const int webview = 2131231078;
			
			public const int welcome_message = 2131231079;
			
			public const int action0 = 2131230749;
			
			public const int actions = 2131230767;
			
			public const int action_bar = 2131230750;
			
			public const int action_bar_activity_content = 2131230751;
			
			public const int action_bar_container = 2131230752;
			
			public const int action_bar_root = 2131230753;
			
			public const int action_bar_spinner = 2131230754;
			
			public const int action_bar_subtitle = 2131230755;
			
			public const int action_bar_title = 2131230756;
			
			public const int action_container = 2131230757;
			
			public const int action_context_bar = 2131230758;
			
			public const int action_divider = 2131230759;
			
			public const int action_image = 2131230760;
			
			public const int action_menu_divider = 2131230761;
			
			public const int action_menu_presenter = 2131230762;
			
			public const int action_mode_bar = 2131230763;
			
			public const int action_mode_bar_stub = 2131230764;
			
			public const int action_mode_close_button = 2131230765;
			
			public const int action_text = 2131230766;
			
			public const int activity_chooser_view_content = 2131230768;
			
			public const int @add = 2131230769;
			
			public const int adjust_height = 2131230770;
			
			public const int adjust_width = 2131230771;
			
			public const int alertTitle = 2131230772;
			
			public const int all = 2131230773;
			
			public const int ALT = 2131230720;
			
			public const int always = 2131230774;
			
			public const int @async = 2131230775;
			
			public const int auto = 2131230776;
			
			public const int barrier = 2131230777;
			
			public const int bb_bottom_bar_background_overlay = 2131230778;
			
			public const int bb_bottom_bar_background_view = 2131230779;
			
			public const int bb_bottom_bar_icon = 2131230780;
			
			public const int bb_bottom_bar_item_container = 2131230781;
			
			public const int bb_bottom_bar_outer_container = 2131230782;
			
			public const int bb_bottom_bar_shadow = 2131230783;
			
			public const int bb_bottom_bar_title = 2131230784;
			
			public const int bb_tablet_right_border = 2131230785;
			
			public const int bb_user_content_container = 2131230786;
			
			public const int beginning = 2131230787;
			
			public const int blocking = 2131230788;
			
			public const int bottom = 2131230789;
			
			public const int bottomBarMore = 2131230790;
			
			public const int bottomBarProfile = 2131230791;
			
			public const int bottomBarReload = 2131230792;
			
			public const int bottomBarScan = 2131230793;
			
			public const int bottomBarWeb = 2131230794;
			
			public const int bottomLyt = 2131230795;
			
			public const int bottomtab_navarea = 2131230796;
			
			public const int bottomtab_tabbar = 2131230797;
			
			public const int BottomText = 2131230721;
			
			public const int browser_actions_header_text = 2131230798;
			
			public const int browser_actions_menu_items = 2131230801;
			
			public const int browser_actions_menu_item_icon = 2131230799;
			
			public const int browser_actions_menu_item_text = 2131230800;
			
			public const int browser_actions_menu_view = 2131230802;
			
			public const int btnBack = 2131230803;
			
			public const int btnCancel = 2131230804;
			
			public const int btnConnect = 2131230805;
			
			public const int btnDetach = 2131230806;
			
			public const int btnFeedbackHappy = 2131230807;
			
			public const int btnFeedbackNeutral = 2131230808;
			
			public const int btnFeedbackSad = 2131230809;
			
			public const int btnGotoProfile = 2131230810;
			
			public const int btnOnce = 2131230811;
			
			public const int btnOpenEmail = 2131230812;
			
			public const int buttonPanel = 2131230813;
			
			public const int cancel_action = 2131230814;
			
			public const int CardImage = 2131230723;
			
			public const int CardVerifiedImage = 2131230724;
			
			public const int center = 2131230815;
			
			public const int center_horizontal = 2131230816;
			
			public const int center_vertical = 2131230817;
			
			public const int chains = 2131230818;
			
			public const int checkbox = 2131230819;
			
			public const int chronometer = 2131230820;
			
			public const int clip_horizontal = 2131230821;
			
			public const int clip_vertical = 2131230822;
			
			public const int collapseActionView = 2131230823;
			
			public const int constraintLayout1 = 2131230824;
			
			public const int container = 2131230825;
			
			public const int content = 2131230826;
			
			public const int contentLayout = 2131230827;
			
			public const int contentPanel = 2131230828;
			
			public const int coordinator = 2131230829;
			
			public const int CsLSettings = 2131230725;
			
			public const int CTRL = 2131230722;
			
			public const int custom = 2131230830;
			
			public const int customPanel = 2131230831;
			
			public const int dark = 2131230832;
			
			public const int decor_content_parent = 2131230833;
			
			public const int default_activity_button = 2131230834;
			
			public const int DescriptionText = 2131230726;
			
			public const int design_bottom_sheet = 2131230835;
			
			public const int design_menu_item_action_area = 2131230836;
			
			public const int design_menu_item_action_area_stub = 2131230837;
			
			public const int design_menu_item_text = 2131230838;
			
			public const int design_navigation_view = 2131230839;
			
			public const int DetachImg = 2131230727;
			
			public const int dimensions = 2131230840;
			
			public const int direct = 2131230841;
			
			public const int disableHome = 2131230842;
			
			public const int edit_query = 2131230843;
			
			public const int EmailTitle = 2131230728;
			
			public const int end = 2131230844;
			
			public const int end_padder = 2131230845;
			
			public const int enterAlways = 2131230846;
			
			public const int enterAlwaysCollapsed = 2131230847;
			
			public const int ErrorMessageText = 2131230729;
			
			public const int ErrorTextView = 2131230730;
			
			public const int EventInfo = 2131230731;
			
			public const int exitUntilCollapsed = 2131230848;
			
			public const int expanded_menu = 2131230850;
			
			public const int expand_activities_button = 2131230849;
			
			public const int FeedbackTitle = 2131230733;
			
			public const int fill = 2131230851;
			
			public const int filled = 2131230854;
			
			public const int fill_horizontal = 2131230852;
			
			public const int fill_vertical = 2131230853;
			
			public const int @fixed = 2131230855;
			
			public const int flyoutcontent_appbar = 2131230856;
			
			public const int flyoutcontent_recycler = 2131230857;
			
			public const int forever = 2131230858;
			
			public const int fragmentContainer = 2131230859;
			
			public const int FUNCTION = 2131230732;
			
			public const int ghost_view = 2131230860;
			
			public const int gone = 2131230861;
			
			public const int group_divider = 2131230862;
			
			public const int home = 2131230863;
			
			public const int homeAsUp = 2131230864;
			
			public const int icon = 2131230865;
			
			public const int icon_frame = 2131230866;
			
			public const int icon_group = 2131230867;
			
			public const int icon_only = 2131230868;
			
			public const int ifRoom = 2131230869;
			
			public const int image = 2131230870;
			
			public const int info = 2131230871;
			
			public const int InfoButton = 2131230734;
			
			public const int IntroProgressSpinner = 2131230735;
			
			public const int invisible = 2131230872;
			
			public const int italic = 2131230873;
			
			public const int item_touch_helper_previous_elevation = 2131230874;
			
			public const int labeled = 2131230875;
			
			public const int largeLabel = 2131230876;
			
			public const int left = 2131230877;
			
			public const int light = 2131230878;
			
			public const int line1 = 2131230879;
			
			public const int line3 = 2131230880;
			
			public const int linearLayout1 = 2131230881;
			
			public const int listMode = 2131230882;
			
			public const int list_item = 2131230883;
			
			public const int LogoImageView = 2131230736;
			
			public const int logoLayout = 2131230884;
			
			public const int MailImage = 2131230738;
			
			public const int main_appbar = 2131230885;
			
			public const int main_tablayout = 2131230886;
			
			public const int main_toolbar = 2131230887;
			
			public const int main_viewpager = 2131230888;
			
			public const int masked = 2131230889;
			
			public const int media_actions = 2131230890;
			
			public const int message = 2131230891;
			
			public const int META = 2131230737;
			
			public const int middle = 2131230892;
			
			public const int mini = 2131230893;
			
			public const int mr_art = 2131230894;
			
			public const int mr_cast_checkbox = 2131230895;
			
			public const int mr_cast_close_button = 2131230896;
			
			public const int mr_cast_group_icon = 2131230897;
			
			public const int mr_cast_group_name = 2131230898;
			
			public const int mr_cast_list = 2131230899;
			
			public const int mr_cast_meta = 2131230900;
			
			public const int mr_cast_meta_art = 2131230901;
			
			public const int mr_cast_meta_subtitle = 2131230902;
			
			public const int mr_cast_meta_title = 2131230903;
			
			public const int mr_cast_route_icon = 2131230904;
			
			public const int mr_cast_route_name = 2131230905;
			
			public const int mr_cast_stop_button = 2131230906;
			
			public const int mr_cast_volume_layout = 2131230907;
			
			public const int mr_cast_volume_slider = 2131230908;
			
			public const int mr_chooser_list = 2131230909;
			
			public const int mr_chooser_route_desc = 2131230910;
			
			public const int mr_chooser_route_icon = 2131230911;
			
			public const int mr_chooser_route_name = 2131230912;
			
			public const int mr_chooser_title = 2131230913;
			
			public const int mr_close = 2131230914;
			
			public const int mr_control_divider = 2131230915;
			
			public const int mr_control_playback_ctrl = 2131230916;
			
			public const int mr_control_subtitle = 2131230917;
			
			public const int mr_control_title = 2131230918;
			
			public const int mr_control_title_container = 2131230919;
			
			public const int mr_custom_control = 2131230920;
			
			public const int mr_default_control = 2131230921;
			
			public const int mr_dialog_area = 2131230922;
			
			public const int mr_dialog_header_name = 2131230923;
			
			public const int mr_expandable_area = 2131230924;
			
			public const int mr_group_expand_collapse = 2131230925;
			
			public const int mr_group_volume_route_name = 2131230926;
			
			public const int mr_group_volume_slider = 2131230927;
			
			public const int mr_media_main_control = 2131230928;
			
			public const int mr_name = 2131230929;
			
			public const int mr_picker_close_button = 2131230930;
			
			public const int mr_picker_list = 2131230931;
			
			public const int mr_picker_route_icon = 2131230932;
			
			public const int mr_picker_route_name = 2131230933;
			
			public const int mr_playback_control = 2131230934;
			
			public const int mr_title_bar = 2131230935;
			
			public const int mr_volume_control = 2131230936;
			
			public const int mr_volume_group_list = 2131230937;
			
			public const int mr_volume_item_icon = 2131230938;
			
			public const int mr_volume_slider = 2131230939;
			
			public const int mtrl_child_content_container = 2131230940;
			
			public const int mtrl_internal_children_alpha_tag = 2131230941;
			
			public const int multiply = 2131230942;
			
			public const int navigation_header_container = 2131230943;
			
			public const int never = 2131230944;
			
			public const int newbottombar = 2131230945;
			
			public const int none = 2131230946;
			
			public const int normal = 2131230947;
			
			public const int notification_background = 2131230948;
			
			public const int notification_main_column = 2131230949;
			
			public const int notification_main_column_container = 2131230950;
			
			public const int outline = 2131230951;
			
			public const int packed = 2131230952;
			
			public const int parallax = 2131230953;
			
			public const int parent = 2131230954;
			
			public const int parentLayout = 2131230955;
			
			public const int parentPanel = 2131230956;
			
			public const int parent_matrix = 2131230957;
			
			public const int percent = 2131230958;
			
			public const int pin = 2131230959;
			
			public const int ProgressSpinner = 2131230739;
			
			public const int progress_circular = 2131230960;
			
			public const int progress_horizontal = 2131230961;
			
			public const int QROverlay = 2131230740;
			
			public const int radio = 2131230962;
			
			public const int recycler_view = 2131230963;
			
			public const int relativeLayout1 = 2131230964;
			
			public const int right = 2131230965;
			
			public const int right_icon = 2131230966;
			
			public const int right_side = 2131230967;
			
			public const int save_image_matrix = 2131230968;
			
			public const int save_non_transition_alpha = 2131230969;
			
			public const int save_scale_type = 2131230970;
			
			public const int ScanFragmentContainer = 2131230743;
			
			public const int ScannerContainer = 2131230744;
			
			public const int screen = 2131230971;
			
			public const int scroll = 2131230972;
			
			public const int scrollable = 2131230976;
			
			public const int scrollIndicatorDown = 2131230973;
			
			public const int scrollIndicatorUp = 2131230974;
			
			public const int scrollView = 2131230975;
			
			public const int search_badge = 2131230977;
			
			public const int search_bar = 2131230978;
			
			public const int search_button = 2131230979;
			
			public const int search_close_btn = 2131230980;
			
			public const int search_edit_frame = 2131230981;
			
			public const int search_go_btn = 2131230982;
			
			public const int search_mag_icon = 2131230983;
			
			public const int search_plate = 2131230984;
			
			public const int search_src_text = 2131230985;
			
			public const int search_voice_btn = 2131230986;
			
			public const int seekbar = 2131230987;
			
			public const int seekbar_value = 2131230988;
			
			public const int select_dialog_listview = 2131230989;
			
			public const int selected = 2131230990;
			
			public const int settingsWebView = 2131230991;
			
			public const int shellcontent_appbar = 2131230992;
			
			public const int shellcontent_toolbar = 2131230993;
			
			public const int SHIFT = 2131230741;
			
			public const int shortcut = 2131230994;
			
			public const int showCustom = 2131230995;
			
			public const int showHome = 2131230996;
			
			public const int showTitle = 2131230997;
			
			public const int smallLabel = 2131230998;
			
			public const int snackbar_action = 2131230999;
			
			public const int snackbar_text = 2131231000;
			
			public const int snap = 2131231001;
			
			public const int snapMargins = 2131231002;
			
			public const int spacer = 2131231003;
			
			public const int spinner = 2131231004;
			
			public const int split_action_bar = 2131231005;
			
			public const int spread = 2131231006;
			
			public const int spread_inside = 2131231007;
			
			public const int src_atop = 2131231008;
			
			public const int src_in = 2131231009;
			
			public const int src_over = 2131231010;
			
			public const int standard = 2131231011;
			
			public const int start = 2131231012;
			
			public const int status_bar_latest_event_content = 2131231013;
			
			public const int stretch = 2131231014;
			
			public const int submenuarrow = 2131231015;
			
			public const int submit_area = 2131231016;
			
			public const int switchWidget = 2131231017;
			
			public const int SYM = 2131230742;
			
			public const int tabMode = 2131231018;
			
			public const int tag_transition_group = 2131231019;
			
			public const int tag_unhandled_key_event_manager = 2131231020;
			
			public const int tag_unhandled_key_listeners = 2131231021;
			
			public const int text = 2131231022;
			
			public const int text2 = 2131231023;
			
			public const int textinput_counter = 2131231029;
			
			public const int textinput_error = 2131231030;
			
			public const int textinput_helper_text = 2131231031;
			
			public const int textSpacerNoButtons = 2131231024;
			
			public const int textSpacerNoTitle = 2131231025;
			
			public const int textStart = 2131231026;
			
			public const int textView1 = 2131231027;
			
			public const int text_input_password_toggle = 2131231028;
			
			public const int time = 2131231032;
			
			public const int title = 2131231033;
			
			public const int titleDividerNoCustom = 2131231034;
			
			public const int TitleText = 2131230745;
			
			public const int title_template = 2131231035;
			
			public const int top = 2131231036;
			
			public const int topPanel = 2131231037;
			
			public const int TopText = 2131230746;
			
			public const int touch_outside = 2131231038;
			
			public const int transition_current_scene = 2131231039;
			
			public const int transition_layout_save = 2131231040;
			
			public const int transition_position = 2131231041;
			
			public const int transition_scene_layoutid_cache = 2131231042;
			
			public const int transition_transform = 2131231043;
			
			public const int TryAgainButton = 2131230747;
			
			public const int uniform = 2131231044;
			
			public const int unlabeled = 2131231045;
			
			public const int up = 2131231046;
			
			public const int useLogo = 2131231047;
			
			public const int versionText = 2131231048;
			
			public const int view_offset_helper = 2131231049;
			
			public const int visible = 2131231050;
			
			public const int volume_item_container = 2131231051;
			
			public const int webView = 2131231052;
			
			public const int WelcomeText = 2131230748;
			
			public const int wide = 2131231053;
			
			public const int withText = 2131231054;
			
			public const int wrap = 2131231055;
			
			public const int wrap_content = 2131231056;
			
			static Id() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id() {
			}
		}
		
		public partial class Integer {
			
			public const int abc_config_activityDefaultDur = 2131296256;
			
			public const int abc_config_activityShortDur = 2131296257;
			
			public const int app_bar_elevation_anim_duration = 2131296258;
			
			public const int bottom_sheet_slide_duration = 2131296259;
			
			public const int cancel_button_image_alpha = 2131296260;
			
			public const int config_tooltipAnimTime = 2131296261;
			
			public const int design_snackbar_text_max_lines = 2131296262;
			
			public const int design_tab_indicator_anim_duration_ms = 2131296263;
			
			public const int google_play_services_version = 2131296264;
			
			public const int hide_password_duration = 2131296265;
			
			public const int mr_controller_volume_group_list_animation_duration_ms = 2131296266;
			
			public const int mr_controller_volume_group_list_fade_in_duration_ms = 2131296267;
			
			public const int mr_controller_volume_group_list_fade_out_duration_ms = 2131296268;
			
			public const int mr_update_routes_delay_ms = 2131296269;
			
			public const int mtrl_btn_anim_delay_ms = 2131296270;
			
			public const int mtrl_btn_anim_duration_ms = 2131296271;
			
			public const int mtrl_chip_anim_duration = 2131296272;
			
			public const int mtrl_tab_indicator_anim_duration_ms = 2131296273;
			
			public const int show_password_duration = 2131296274;
			
			public const int status_bar_notification_info_maxnum = 2131296275;
			
			static Integer() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Integer() {
			}
		}
		
		public partial class Interpolator {
			
			public const int mr_fast_out_slow_in = 2131361792;
			
			public const int mr_linear_out_slow_in = 2131361793;
			
			public const int mtrl_fast_out_linear_in = 2131361794;
			
			public const int mtrl_fast_out_slow_in = 2131361795;
			
			public const int mtrl_linear = 2131361796;
			
			public const int mtrl_linear_out_slow_in = 2131361797;
			
			static Interpolator() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Interpolator() {
			}
		}
		
		public partial class Layout {
			
			public const int activity_browser = 2131427445;
			
			public const int activity_connector_checkemail = 2131427446;
			
			public const int activity_connector_verification_confirmation = 2131427447;
			
			public const int activity_intro = 2131427448;
			
			public const int activity_main_tabs = 2131427449;
			
			public const int activity_scan = 2131427450;
			
			public const int browser_fragment = 2131427451;
			
			public const int connector_layout = 2131427452;
			
			public const int fragment_camera2_basic = 2131427453;
			
			public const int abc_action_bar_title_item = 2131427328;
			
			public const int abc_action_bar_up_container = 2131427329;
			
			public const int abc_action_menu_item_layout = 2131427330;
			
			public const int abc_action_menu_layout = 2131427331;
			
			public const int abc_action_mode_bar = 2131427332;
			
			public const int abc_action_mode_close_item_material = 2131427333;
			
			public const int abc_activity_chooser_view = 2131427334;
			
			public const int abc_activity_chooser_view_list_item = 2131427335;
			
			public const int abc_alert_dialog_button_bar_material = 2131427336;
			
			public const int abc_alert_dialog_material = 2131427337;
			
			public const int abc_alert_dialog_title_material = 2131427338;
			
			public const int abc_cascading_menu_item_layout = 2131427339;
			
			public const int abc_dialog_title_material = 2131427340;
			
			public const int abc_expanded_menu_layout = 2131427341;
			
			public const int abc_list_menu_item_checkbox = 2131427342;
			
			public const int abc_list_menu_item_icon = 2131427343;
			
			public const int abc_list_menu_item_layout = 2131427344;
			
			public const int abc_list_menu_item_radio = 2131427345;
			
			public const int abc_popup_menu_header_item_layout = 2131427346;
			
			public const int abc_popup_menu_item_layout = 2131427347;
			
			public const int abc_screen_content_include = 2131427348;
			
			public const int abc_screen_simple = 2131427349;
			
			public const int abc_screen_simple_overlay_action_mode = 2131427350;
			
			public const int abc_screen_toolbar = 2131427351;
			
			public const int abc_search_dropdown_item_icons_2line = 2131427352;
			
			public const int abc_search_view = 2131427353;
			
			public const int abc_select_dialog_material = 2131427354;
			
			public const int abc_tooltip = 2131427355;
			
			public const int bb_bottom_bar_item_container = 2131427356;
			
			public const int bb_bottom_bar_item_container_tablet = 2131427357;
			
			public const int bb_bottom_bar_item_fixed = 2131427358;
			
			public const int bb_bottom_bar_item_fixed_tablet = 2131427359;
			
			public const int bb_bottom_bar_item_shifting = 2131427360;
			
			public const int BottomTabLayout = 2131427361;
			
			public const int BrowserLayout = 2131427364;
			
			public const int browser_actions_context_menu_page = 2131427362;
			
			public const int browser_actions_context_menu_row = 2131427363;
			
			public const int CheckEmailLayout = 2131427365;
			
			public const int ConnectorView = 2131427366;
			
			public const int CustomScanLayout = 2131427367;
			
			public const int design_bottom_navigation_item = 2131427368;
			
			public const int design_bottom_sheet_dialog = 2131427369;
			
			public const int design_layout_snackbar = 2131427370;
			
			public const int design_layout_snackbar_include = 2131427371;
			
			public const int design_layout_tab_icon = 2131427372;
			
			public const int design_layout_tab_text = 2131427373;
			
			public const int design_menu_item_action_area = 2131427374;
			
			public const int design_navigation_item = 2131427375;
			
			public const int design_navigation_item_header = 2131427376;
			
			public const int design_navigation_item_separator = 2131427377;
			
			public const int design_navigation_item_subheader = 2131427378;
			
			public const int design_navigation_menu = 2131427379;
			
			public const int design_navigation_menu_item = 2131427380;
			
			public const int design_text_input_password_icon = 2131427381;
			
			public const int DetachCardView = 2131427382;
			
			public const int expand_button = 2131427383;
			
			public const int FlyoutContent = 2131427384;
			
			public const int IntroView = 2131427385;
			
			public const int Main = 2131427386;
			
			public const int mr_cast_dialog = 2131427387;
			
			public const int mr_cast_group_item = 2131427388;
			
			public const int mr_cast_group_volume_item = 2131427389;
			
			public const int mr_cast_media_metadata = 2131427390;
			
			public const int mr_cast_route_item = 2131427391;
			
			public const int mr_chooser_dialog = 2131427392;
			
			public const int mr_chooser_list_item = 2131427393;
			
			public const int mr_controller_material_dialog_b = 2131427394;
			
			public const int mr_controller_volume_item = 2131427395;
			
			public const int mr_dialog_header_item = 2131427396;
			
			public const int mr_picker_dialog = 2131427397;
			
			public const int mr_picker_route_item = 2131427398;
			
			public const int mr_playback_control = 2131427399;
			
			public const int mr_volume_control = 2131427400;
			
			public const int mtrl_layout_snackbar = 2131427401;
			
			public const int mtrl_layout_snackbar_include = 2131427402;
			
			public const int NewMainLayout = 2131427403;
			
			public const int notification_action = 2131427404;
			
			public const int notification_action_tombstone = 2131427405;
			
			public const int notification_media_action = 2131427406;
			
			public const int notification_media_cancel_action = 2131427407;
			
			public const int notification_template_big_media = 2131427408;
			
			public const int notification_template_big_media_custom = 2131427409;
			
			public const int notification_template_big_media_narrow = 2131427410;
			
			public const int notification_template_big_media_narrow_custom = 2131427411;
			
			public const int notification_template_custom_big = 2131427412;
			
			public const int notification_template_icon_group = 2131427413;
			
			public const int notification_template_lines_media = 2131427414;
			
			public const int notification_template_media = 2131427415;
			
			public const int notification_template_media_custom = 2131427416;
			
			public const int notification_template_part_chronometer = 2131427417;
			
			public const int notification_template_part_time = 2131427418;
			
			public const int preference = 2131427419;
			
			public const int preference_category = 2131427420;
			
			public const int preference_category_material = 2131427421;
			
			public const int preference_dialog_edittext = 2131427422;
			
			public const int preference_dropdown = 2131427423;
			
			public const int preference_dropdown_material = 2131427424;
			
			public const int preference_information = 2131427425;
			
			public const int preference_information_material = 2131427426;
			
			public const int preference_list_fragment = 2131427427;
			
			public const int preference_material = 2131427428;
			
			public const int preference_recyclerview = 2131427429;
			
			public const int preference_widget_checkbox = 2131427430;
			
			public const int preference_widget_seekbar = 2131427431;
			
			public const int preference_widget_seekbar_material = 2131427432;
			
			public const int preference_widget_switch = 2131427433;
			
			public const int preference_widget_switch_compat = 2131427434;
			
			public const int RootLayout = 2131427435;
			
			public const int ScanLayout = 2131427436;
			
			public const int select_dialog_item_material = 2131427437;
			
			public const int select_dialog_multichoice_material = 2131427438;
			
			public const int select_dialog_singlechoice_material = 2131427439;
			
			public const int SettingsView = 2131427440;
			
			public const int ShellContent = 2131427441;
			
			public const int support_simple_spinner_dropdown_item = 2131427442;
			
			public const int VerificationConfirmationLayout = 2131427443;
			
			public const int WebSettingsLayout = 2131427444;
			
			static Layout() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout() {
			}
		}
		
		public partial class Menu {
			
			public const int bottombar_items = 2131492864;
			
			static Menu() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Menu() {
			}
		}
		
		public partial class Mipmap {
			
			public const int appicon = 2131558402;
			
			public const int ixnezo_logo = 2131558400;
			
			public const int Icon = 2131558401;
			
			static Mipmap() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Mipmap() {
			}
		}
		
		public partial class Raw {
			
			public const int CheckIn = 2131623939;
			
			public const int BeepConfirmScan = 2131623936;
			
			public const int CheckOut = 2131623937;
			
			public const int Error = 2131623938;
			
			static Raw() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Raw() {
			}
		}
		
		public partial class Style {
			
			public const int CursledTheme = 2131755008;
			
			static Style() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Style() {
			}
		}
		
		public partial class String {
			
			public const int abc_action_bar_home_description = 2131689474;
			
			public const int abc_action_bar_up_description = 2131689475;
			
			public const int abc_action_menu_overflow_description = 2131689476;
			
			public const int abc_action_mode_done = 2131689477;
			
			public const int abc_activitychooserview_choose_application = 2131689479;
			
			public const int abc_activity_chooser_view_see_all = 2131689478;
			
			public const int abc_capital_off = 2131689480;
			
			public const int abc_capital_on = 2131689481;
			
			public const int abc_font_family_body_1_material = 2131689482;
			
			public const int abc_font_family_body_2_material = 2131689483;
			
			public const int abc_font_family_button_material = 2131689484;
			
			public const int abc_font_family_caption_material = 2131689485;
			
			public const int abc_font_family_display_1_material = 2131689486;
			
			public const int abc_font_family_display_2_material = 2131689487;
			
			public const int abc_font_family_display_3_material = 2131689488;
			
			public const int abc_font_family_display_4_material = 2131689489;
			
			public const int abc_font_family_headline_material = 2131689490;
			
			public const int abc_font_family_menu_material = 2131689491;
			
			public const int abc_font_family_subhead_material = 2131689492;
			
			public const int abc_font_family_title_material = 2131689493;
			
			public const int abc_menu_alt_shortcut_label = 2131689494;
			
			public const int abc_menu_ctrl_shortcut_label = 2131689495;
			
			public const int abc_menu_delete_shortcut_label = 2131689496;
			
			public const int abc_menu_enter_shortcut_label = 2131689497;
			
			public const int abc_menu_function_shortcut_label = 2131689498;
			
			public const int abc_menu_meta_shortcut_label = 2131689499;
			
			public const int abc_menu_shift_shortcut_label = 2131689500;
			
			public const int abc_menu_space_shortcut_label = 2131689501;
			
			public const int abc_menu_sym_shortcut_label = 2131689502;
			
			public const int abc_prepend_shortcut_label = 2131689503;
			
			public const int abc_searchview_description_clear = 2131689505;
			
			public const int abc_searchview_description_query = 2131689506;
			
			public const int abc_searchview_description_search = 2131689507;
			
			public const int abc_searchview_description_submit = 2131689508;
			
			public const int abc_searchview_description_voice = 2131689509;
			
			public const int abc_search_hint = 2131689504;
			
			public const int abc_shareactionprovider_share_with = 2131689510;
			
			public const int abc_shareactionprovider_share_with_application = 2131689511;
			
			public const int abc_toolbar_collapse_description = 2131689512;
			
			public const int appbar_scrolling_view_behavior = 2131689514;
			
			public const int ApplicationName = 2131689472;
			
			public const int app_name = 2131689513;
			
			public const int bottom_sheet_behavior = 2131689515;
			
			public const int character_counter_content_description = 2131689516;
			
			public const int character_counter_pattern = 2131689517;
			
			public const int common_google_play_services_enable_button = 2131689518;
			
			public const int common_google_play_services_enable_text = 2131689519;
			
			public const int common_google_play_services_enable_title = 2131689520;
			
			public const int common_google_play_services_install_button = 2131689521;
			
			public const int common_google_play_services_install_text = 2131689522;
			
			public const int common_google_play_services_install_title = 2131689523;
			
			public const int common_google_play_services_notification_channel_name = 2131689524;
			
			public const int common_google_play_services_notification_ticker = 2131689525;
			
			public const int common_google_play_services_unknown_issue = 2131689526;
			
			public const int common_google_play_services_unsupported_text = 2131689527;
			
			public const int common_google_play_services_update_button = 2131689528;
			
			public const int common_google_play_services_update_text = 2131689529;
			
			public const int common_google_play_services_update_title = 2131689530;
			
			public const int common_google_play_services_updating_text = 2131689531;
			
			public const int common_google_play_services_wear_update_text = 2131689532;
			
			public const int common_open_on_phone = 2131689533;
			
			public const int common_signin_button_text = 2131689534;
			
			public const int common_signin_button_text_long = 2131689535;
			
			public const int default_web_client_id = 2131689536;
			
			public const int expand_button_title = 2131689537;
			
			public const int fab_transformation_scrim_behavior = 2131689538;
			
			public const int fab_transformation_sheet_behavior = 2131689539;
			
			public const int fcm_fallback_notification_channel_label = 2131689540;
			
			public const int firebase_database_url = 2131689541;
			
			public const int gcm_defaultSenderId = 2131689542;
			
			public const int gcm_fallback_notification_channel_label = 2131689543;
			
			public const int google_api_key = 2131689544;
			
			public const int google_app_id = 2131689545;
			
			public const int google_crash_reporting_api_key = 2131689546;
			
			public const int google_storage_bucket = 2131689547;
			
			public const int hello = 2131689548;
			
			public const int Hello = 2131689473;
			
			public const int hide_bottom_view_on_scroll_behavior = 2131689549;
			
			public const int mr_button_content_description = 2131689550;
			
			public const int mr_cast_button_connected = 2131689551;
			
			public const int mr_cast_button_connecting = 2131689552;
			
			public const int mr_cast_button_disconnected = 2131689553;
			
			public const int mr_cast_dialog_title_view_placeholder = 2131689554;
			
			public const int mr_chooser_searching = 2131689555;
			
			public const int mr_chooser_title = 2131689556;
			
			public const int mr_controller_album_art = 2131689557;
			
			public const int mr_controller_casting_screen = 2131689558;
			
			public const int mr_controller_close_description = 2131689559;
			
			public const int mr_controller_collapse_group = 2131689560;
			
			public const int mr_controller_disconnect = 2131689561;
			
			public const int mr_controller_expand_group = 2131689562;
			
			public const int mr_controller_no_info_available = 2131689563;
			
			public const int mr_controller_no_media_selected = 2131689564;
			
			public const int mr_controller_pause = 2131689565;
			
			public const int mr_controller_play = 2131689566;
			
			public const int mr_controller_stop = 2131689567;
			
			public const int mr_controller_stop_casting = 2131689568;
			
			public const int mr_controller_volume_slider = 2131689569;
			
			public const int mr_dialog_device_header = 2131689570;
			
			public const int mr_dialog_route_header = 2131689571;
			
			public const int mr_system_route_name = 2131689572;
			
			public const int mr_user_route_category_name = 2131689573;
			
			public const int mtrl_chip_close_icon_content_description = 2131689574;
			
			public const int password_toggle_content_description = 2131689575;
			
			public const int path_password_eye = 2131689576;
			
			public const int path_password_eye_mask_strike_through = 2131689577;
			
			public const int path_password_eye_mask_visible = 2131689578;
			
			public const int path_password_strike_through = 2131689579;
			
			public const int project_id = 2131689580;
			
			public const int search_menu_title = 2131689581;
			
			public const int status_bar_notification_info_overflow = 2131689582;
			
			public const int summary_collapsed_preference_list = 2131689583;
			
			public const int v7_preference_off = 2131689584;
			
			public const int v7_preference_on = 2131689585;
			
			static String() {
				Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String() {
			}
		}
	}
}
#pragma warning restore 1591
