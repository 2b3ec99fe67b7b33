// Kept by hand in step with Resources/layout and Resources/drawable: every layout file, drawable
// and @+id there has its constant here (no Android build runs to generate this file).
namespace SolroNix.Droid
{
    /// <summary>
    /// The app's resource ids, as the code and the layout inflater name them.
    /// </summary>
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int bus_marker = 0x7f020000;
            public const int DestIcon = 0x7f020001;
            public const int ic_launcher = 0x7f020002;
            public const int Icon = 0x7f020003;
            public const int Icon2 = 0x7f020004;
            public const int OriginIcon = 0x7f020005;
            public const int SplashScreen = 0x7f020006;
        }

        public partial class Id
        {
            public const int accountHeader = 0x7f070000;
            public const int address1 = 0x7f070001;
            public const int address2 = 0x7f070002;
            public const int birthday = 0x7f070003;
            public const int birthdayError = 0x7f070004;
            public const int BusServiceNearByMap = 0x7f070005;
            public const int busstopMapView = 0x7f070006;
            public const int city = 0x7f070007;
            public const int cityError = 0x7f070008;
            public const int completeRegistration = 0x7f070009;
            public const int confirmPasswordError = 0x7f07000a;
            public const int content_frame = 0x7f07000b;
            public const int description = 0x7f07000c;
            public const int descriptionError = 0x7f07000d;
            public const int destination = 0x7f07000e;
            public const int drawer_layout = 0x7f07000f;
            public const int drawer_list = 0x7f070010;
            public const int email = 0x7f070011;
            public const int emailError = 0x7f070012;
            public const int emailLogin = 0x7f070013;
            public const int emailSignUp = 0x7f070014;
            public const int eventPastListview = 0x7f070015;
            public const int eventPastRefresher = 0x7f070016;
            public const int eventUpcomingDetailMap = 0x7f070017;
            public const int eventUpcomingListview = 0x7f070018;
            public const int eventUpcomingRefresher = 0x7f070019;
            public const int facebook = 0x7f07001a;
            public const int facebookLogin = 0x7f07001b;
            public const int genderError = 0x7f07001c;
            public const int googleLogin = 0x7f07001d;
            public const int homeButton = 0x7f07001e;
            public const int indicator = 0x7f07001f;
            public const int itinerary = 0x7f070020;
            public const int left_drawer = 0x7f070021;
            public const int legal = 0x7f070022;
            public const int list_event_past_date = 0x7f070023;
            public const int list_event_past_image = 0x7f070024;
            public const int list_event_past_title = 0x7f070025;
            public const int listView = 0x7f070026;
            public const int login = 0x7f070027;
            public const int map = 0x7f070028;
            public const int mapView = 0x7f070029;
            public const int mapview = 0x7f07002a;
            public const int name = 0x7f07002b;
            public const int nameError = 0x7f07002c;
            public const int newsList = 0x7f07002d;
            public const int operatorName = 0x7f07002e;
            public const int origin = 0x7f07002f;
            public const int password = 0x7f070030;
            public const int passwordError = 0x7f070031;
            public const int placeList = 0x7f070032;
            public const int postcode = 0x7f070033;
            public const int QRCodeImage = 0x7f070034;
            public const int referenceCode = 0x7f070035;
            public const int refresher = 0x7f070036;
            public const int register = 0x7f070037;
            public const int scanCheckPoint = 0x7f070038;
            public const int search = 0x7f070039;
            public const int searchTerm = 0x7f07003a;
            public const int sex = 0x7f07003b;
            public const int signUp = 0x7f07003c;
            public const int state = 0x7f07003d;
            public const int stateError = 0x7f07003e;
            public const int submit = 0x7f07003f;
            public const int switchAccount = 0x7f070040;
            public const int ticketList = 0x7f070041;
            public const int tickets = 0x7f070042;
            public const int toolbar = 0x7f070043;
            public const int txtConfirmPassword = 0x7f070044;
            public const int updateProfile = 0x7f070045;
            public const int viewPager = 0x7f070046;
            public const int website = 0x7f070047;
        }

        public partial class Layout
        {
            public const int AccountView = 0x7f030000;
            public const int authentication = 0x7f030001;
            public const int BusOperatorsView = 0x7f030002;
            public const int BusRoutesInboundCell = 0x7f030003;
            public const int BusRoutesInboundView = 0x7f030004;
            public const int BusServiceNearByView = 0x7f030005;
            public const int BusStopMap = 0x7f030006;
            public const int BusStopsView = 0x7f030007;
            public const int CorporateProfileView = 0x7f030008;
            public const int EventPastDetailView = 0x7f030009;
            public const int FeedbackView = 0x7f03000a;
            public const int item_title = 0x7f03000b;
            public const int JourneyPlannerView = 0x7f03000c;
            public const int list_event_past_layout = 0x7f03000d;
            public const int list_event_upcoming_layout = 0x7f03000e;
            public const int LoginView = 0x7f03000f;
            public const int LoyaltyView = 0x7f030010;
            public const int MainView = 0x7f030011;
            public const int NewsView = 0x7f030012;
            public const int OurServicesView = 0x7f030013;
            public const int PushableListView = 0x7f030014;
            public const int registration = 0x7f030015;
            public const int row_itinerary = 0x7f030016;
            public const int row_news = 0x7f030017;
            public const int row_place = 0x7f030018;
            public const int row_ticket = 0x7f030019;
            public const int search_result = 0x7f03001a;
            public const int SearchMapView = 0x7f03001b;
            public const int SignupView = 0x7f03001c;
            public const int SplashScreen = 0x7f03001d;
            public const int TabLayout = 0x7f03001e;
            public const int TicketDetailView = 0x7f03001f;
            public const int TicketView = 0x7f030020;
            public const int view_detail = 0x7f030021;
            public const int view_event_past = 0x7f030022;
            public const int view_event_upcoming = 0x7f030023;
            public const int view_event_upcoming_detail = 0x7f030024;
            public const int vision_and_mission = 0x7f030025;
        }
    }
}
