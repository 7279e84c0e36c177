// The Resource class that Xamarin.Android's build generates from Resources/, kept by hand (aapt's id ranges).
namespace com.nordatia.apps.njtrainschedule
{
	public partial class Resource
	{
		public static class Drawable
		{
			public const int Red = 0x7f020000;
		}

		public static class Layout
		{
			public const int About = 0x7f030000;
			public const int AboutScreen = 0x7f030001;
			public const int Alerts = 0x7f030002;
			public const int Dialog_NoResult = 0x7f030003;
			public const int Home = 0x7f030004;
			public const int MainScreen = 0x7f030005;
			public const int Dialog_ServerUnavailable = 0x7f030006;
			public const int StationPicker = 0x7f030007;
			public const int MapsDialog = 0x7f030008;
			public const int SettingsScreen = 0x7f030009;
		}

		public static class String
		{
			public const int date_format = 0x7f040000;
			public const int date_format_view = 0x7f040001;
			public const int time_format = 0x7f040002;
			public const int time_format_view = 0x7f040003;
			public const int ArriveByPrefParam = 0x7f040004;
			public const int DisplayTrainNumberPrefParam = 0x7f040005;
			public const int MaxTransfersPrefParam = 0x7f040006;
			public const int ResultsFontSizePrefParam = 0x7f040007;
			public const int StationFromPrefParam = 0x7f040008;
			public const int StationToPrefParam = 0x7f040009;
		}

		public static class Id
		{
			public const int AboutBtn = 0x7f050000;
			public const int AlertsBtn = 0x7f050001;
			public const int SettingsBtn = 0x7f050002;
			public const int TripPlannerBtn = 0x7f050003;
			public const int CloseButton = 0x7f050004;
			public const int EmailAddress = 0x7f050005;
			public const int Facebook = 0x7f050006;
			public const int Twitter = 0x7f050007;
			public const int dialog_no_result_close = 0x7f050008;
			public const int mainLayout = 0x7f050009;
			public const int no_result_view = 0x7f05000a;
			public const int results_close = 0x7f05000b;
			public const int results_end = 0x7f05000c;
			public const int results_start = 0x7f05000d;
			public const int search_results = 0x7f05000e;
			public const int spinner_layout = 0x7f05000f;
			public const int tp_ad = 0x7f050010;
			public const int tp_arrive_by = 0x7f050011;
			public const int tp_date_view = 0x7f050012;
			public const int tp_depart_by = 0x7f050013;
			public const int tp_find = 0x7f050014;
			public const int tp_from = 0x7f050015;
			public const int tp_maps = 0x7f050016;
			public const int tp_reset_date = 0x7f050017;
			public const int tp_reverse = 0x7f050018;
			public const int tp_search = 0x7f050019;
			public const int tp_time_view = 0x7f05001a;
			public const int tp_to = 0x7f05001b;
			public const int trip_planner = 0x7f05001c;
			public const int view_flipper = 0x7f05001d;
			public const int dialog_server_unavailable_close = 0x7f05001e;
			public const int station_list = 0x7f05001f;
			public const int maps_from = 0x7f050020;
			public const int maps_to = 0x7f050021;
			public const int maps_close = 0x7f050022;
			public const int settings_train_number = 0x7f050023;
			public const int settings_font_size = 0x7f050024;
			public const int settings_save = 0x7f050025;
		}

		public static class Color
		{
			public const int resultSearchAlt = 0x7f060000;
		}
	}
}
