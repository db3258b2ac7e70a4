#pragma warning disable 1591

namespace BlueLoader
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		static Resource()
		{
			global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public static void UpdateIdValues()
		{
		}
		
		public partial class Attribute
		{
			
			static Attribute()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute()
			{
			}
		}
		
		public partial class Drawable
		{
			public const int bt_error = 2130837504;
			public const int bt_ok = 2130837505;
			public const int delete = 2130837506;
			public const int greyTextureTile = 2130837507;
			public const int ic_launcher = 2130837508;
			public const int logo = 2130837509;
			public const int bt_alert = 2130837510;
			public const int bt_connected = 2130837511;
			
			static Drawable()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Drawable()
			{
			}
		}
		
		public partial class Id
		{
			
			// aapt resource value: 0x7f050004
			public const int buttonAddRemote = 2131034116;
			
			// aapt resource value: 0x7f05003a
			public const int buttonLogin = 2131034170;
			
			// aapt resource value: 0x7f050005
			public const int buttonRemoteCancel = 2131034117;
			
			// aapt resource value: 0x7f05002d
			public const int buttonSelectComplex = 2131034157;
			
			// aapt resource value: 0x7f05003b
			public const int checkBoxRemember = 2131034171;
			
			// aapt resource value: 0x7f050035
			public const int editTextCombCode = 2131034165;
			
			// aapt resource value: 0x7f05002c
			public const int editTextComplexSearch = 2131034156;
			
			// aapt resource value: 0x7f050038
			public const int editTextPassword = 2131034168;
			
			// aapt resource value: 0x7f05000a
			public const int editTextRemoteNoEdit = 2131034122;
			
			// aapt resource value: 0x7f05000e
			public const int editTextUnitNumberSearchEdit = 2131034126;
			
			// aapt resource value: 0x7f050032
			public const int editTextUserName = 2131034162;

			// aapt resource value: 0x7f050000
			public const int frameLayoutMain = 2131034112;

			// aapt resource value: 0x7f05001d
			public const int imageView1 = 2131034141;

			// aapt resource value: 0x7f05003d
			public const int imageViewBTStatus = 2131034173;
			
			// aapt resource value: 0x7f050001
			public const int imageViewBackground = 2131034113;

			// aapt resource value: 0x7f050003
			public const int linearLayout1 = 2131034115;

			// aapt resource value: 0x7f05003f
			public const int linearLayout2 = 2131034175;

			// aapt resource value: 0x7f050033
			public const int linearLayoutCombCode = 2131034163;

			// aapt resource value: 0x7f050002
			public const int linearLayoutMain = 2131034114;
			
			// aapt resource value: 0x7f050036
			public const int linearLayoutPassword = 2131034166;
			
			// aapt resource value: 0x7f050006
			public const int linearLayoutSN = 2131034118;
			
			// aapt resource value: 0x7f050027
			public const int linearLayoutUserLogin = 2131034151;
			
			// aapt resource value: 0x7f050030
			public const int linearLayoutUsername = 2131034160;
			
			// aapt resource value: 0x7f05001f
			public const int listViewBTDevices = 2131034143;
			
			// aapt resource value: 0x7f05002f
			public const int listViewComplexSearch = 2131034159;
			
			// aapt resource value: 0x7f050026
			public const int listViewRemotes = 2131034150;
			
			// aapt resource value: 0x7f05000f
			public const int listViewUnitNumber = 2131034127;
			
			// aapt resource value: 0x7f05001e
			public const int myButton = 2131034142;
			
			// aapt resource value: 0x7f050010
			public const int relativeLayout1 = 2131034128;
			
			// aapt resource value: 0x7f05003c
			public const int relativeLayoutBottom = 2131034172;
			
			// aapt resource value: 0x7f050014
			public const int relativeLayoutComplex = 2131034132;
			
			// aapt resource value: 0x7f050039
			public const int relativeLayoutLoginButton = 2131034169;
			
			// aapt resource value: 0x7f050028
			public const int relativeLayoutSelectComplex = 2131034152;
			
			// aapt resource value: 0x7f05001b
			public const int relativeLayoutUnitNumber = 2131034139;
			
			// aapt resource value: 0x7f05002a
			public const int spinnerComplex = 2131034154;
			
			// aapt resource value: 0x7f05000c
			public const int spinnerUnitNumber = 2131034124;
			
			// aapt resource value: 0x7f050016
			public const int tableLayout1 = 2131034134;
			
			// aapt resource value: 0x7f050021
			public const int tableLayoutTitles = 2131034145;
			
			// aapt resource value: 0x7f050017
			public const int tableRow1 = 2131034135;
			
			// aapt resource value: 0x7f050022
			public const int tableRow2 = 2131034146;
			
			// aapt resource value: 0x7f050009
			public const int textView1 = 2131034121;
			
			// aapt resource value: 0x7f050034
			public const int textViewCombCode = 2131034164;
			
			// aapt resource value: 0x7f050015
			public const int textViewComplexDisplayName = 2131034133;
			
			// aapt resource value: 0x7f050013
			public const int textViewDevName = 2131034131;
			
			// aapt resource value: 0x7f050012
			public const int textViewDeviceID = 2131034130;
			
			// aapt resource value: 0x7f050011
			public const int textViewDeviceName = 2131034129;
			
			// aapt resource value: 0x7f050037
			public const int textViewPassword = 2131034167;
			
			// aapt resource value: 0x7f050018
			public const int textViewRemoteNumber = 2131034136;
			
			// aapt resource value: 0x7f050023
			public const int textViewRemoteNumberTitle = 2131034147;
			
			// aapt resource value: 0x7f050007
			public const int textViewRemoteSNLabel = 2131034119;
			
			// aapt resource value: 0x7f050008
			public const int textViewRemoteSerNo = 2131034120;
			
			// aapt resource value: 0x7f050019
			public const int textViewRemoteSerialNumber = 2131034137;
			
			// aapt resource value: 0x7f050024
			public const int textViewRemoteSerialNumberTitle = 2131034148;
			
			// aapt resource value: 0x7f05001a
			public const int textViewRemoteUnitNo = 2131034138;
			
			// aapt resource value: 0x7f050025
			public const int textViewRemoteUnitNoTitle = 2131034149;
			
			// aapt resource value: 0x7f050020
			public const int textViewRemotesComplexName = 2131034144;
			
			// aapt resource value: 0x7f05003e
			public const int textViewResult = 2131034174;
			
			// aapt resource value: 0x7f05002b
			public const int textViewSearchLabel = 2131034155;
			
			// aapt resource value: 0x7f05002e
			public const int textViewSearchResultLabel = 2131034158;
			
			// aapt resource value: 0x7f050029
			public const int textViewSelectComplex = 2131034153;
			
			// aapt resource value: 0x7f05001c
			public const int textViewUnitNumberDisplay = 2131034140;
			
			// aapt resource value: 0x7f05000b
			public const int textViewUnitNumberLabel = 2131034123;
			
			// aapt resource value: 0x7f05000d
			public const int textViewUnitNumberSearchLabel = 2131034125;
			
			// aapt resource value: 0x7f050031
			public const int textViewUserName = 2131034161;
			
			// aapt resource value: 0x7f050040
			public const int bt = 2131034176;
			
			// aapt resource value: 0x7f050041
			public const int results = 2131034177;
			
			// aapt resource value: 0x7f050042
			public const int btList = 2131034178;
			
			// aapt resource value: 0x7f050043
			public const int remotesList = 2131034179;
			
			// aapt resource value: 0x7f050044
			public const int searchList = 2131034180;
			
			// aapt resource value: 0x7f050045
			public const int searchResultLabel = 2131034181;
			
			// aapt resource value: 0x7f050046
			public const int loginButton = 2131034182;
			
			// aapt resource value: 0x7f050047
			public const int userNameEdit = 2131034183;
			
			// aapt resource value: 0x7f050048
			public const int combCodeEdit = 2131034184;
			
			// aapt resource value: 0x7f050049
			public const int passwordEdit = 2131034185;
			
			// aapt resource value: 0x7f05004a
			public const int rememberMe = 2131034186;
			
			// aapt resource value: 0x7f05004b
			public const int btStatusPic = 2131034187;
			
			// aapt resource value: 0x7f05004c
			public const int complexSearchEdit = 2131034188;
			
			// aapt resource value: 0x7f05004d
			public const int complexSearchLabel = 2131034189;
			
			// aapt resource value: 0x7f05004e
			public const int username = 2131034190;
			
			// aapt resource value: 0x7f05004f
			public const int combcode = 2131034191;
			
			// aapt resource value: 0x7f050050
			public const int password = 2131034192;
			
			// aapt resource value: 0x7f050051
			public const int complexText = 2131034193;
			
			// aapt resource value: 0x7f050052
			public const int complexSpin = 2131034194;
			
			// aapt resource value: 0x7f050053
			public const int complexContinue = 2131034195;
			
			// aapt resource value: 0x7f050054
			public const int complexText0 = 2131034196;
			
			// aapt resource value: 0x7f050055
			public const int remotesContainer = 2131034197;
			
			// aapt resource value: 0x7f050056
			public const int addRemoteUpdateButton = 2131034198;
			
			// aapt resource value: 0x7f050057
			public const int addRemoteCancelButton = 2131034199;
			
			// aapt resource value: 0x7f050058
			public const int addRemoteRemoteNumberEdit = 2131034200;
			
			// aapt resource value: 0x7f050059
			public const int addRemoteUnitNumberSpinner = 2131034201;
			
			// aapt resource value: 0x7f05005a
			public const int addRemoteUnitNoLabel = 2131034202;
			
			// aapt resource value: 0x7f05005b
			public const int addRemoteUnitNumberSearchEdit = 2131034203;
			
			// aapt resource value: 0x7f05005c
			public const int addRemoteUnitNumberSearchList = 2131034204;
			
			// aapt resource value: 0x7f05005d
			public const int addRemoteSearchHeader = 2131034205;
			
			// aapt resource value: 0x7f05005e
			public const int addRemoteSerNoReadOnly = 2131034206;
			
			// aapt resource value: 0x7f05005f
			public const int unitNumberNumberlistText = 2131034207;
			
			static Id()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Id()
			{
			}
		}
		
		public partial class Layout
		{
			
			// aapt resource value: 0x7f030000
			public const int AddRemote = 2130903040;
			
			// aapt resource value: 0x7f030001
			public const int CustomBTDeviceListLayout = 2130903041;
			
			// aapt resource value: 0x7f030002
			public const int CustomComplexListLayout = 2130903042;
			
			// aapt resource value: 0x7f030003
			public const int CustomRemoteListLayout = 2130903043;
			
			// aapt resource value: 0x7f030004
			public const int CustomUnitNumberListLayout = 2130903044;
			
			// aapt resource value: 0x7f030005
			public const int Main = 2130903045;
			
			// aapt resource value: 0x7f030006
			public const int MainLayout = 2130903046;
			
			// aapt resource value: 0x7f030007
			public const int UnitNumberListItem = 2130903047;
			
			static Layout()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Layout()
			{
			}
		}
		
		public partial class String
		{
			
			// aapt resource value: 0x7f040004
			public const int add_remote = 2130968580;
			
			// aapt resource value: 0x7f040001
			public const int app_name = 2130968577;
			
			// aapt resource value: 0x7f040005
			public const int edit_remote = 2130968581;
			
			// aapt resource value: 0x7f040000
			public const int hello = 2130968576;
			
			// aapt resource value: 0x7f040002
			public const int search = 2130968578;
			
			// aapt resource value: 0x7f040003
			public const int stop_search = 2130968579;
			
			static String()
			{
				global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{
			}
		}
	}
}
#pragma warning restore 1591
