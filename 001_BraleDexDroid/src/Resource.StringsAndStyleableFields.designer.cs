// Parts of the Resource class that the build generates: the designer attribute that names the
// app's Resource class, the String ids, and the Styleable fields that
// Resource.StyleableArrays.designer.cs assigns.
[assembly: global::Android.Runtime.ResourceDesignerAttribute("BraleDex.Droid.Resource", IsApplication = true)]

namespace BraleDex.Droid
{
    public partial class Resource
    {
        public class String
        {
            // Its value is in Resources/values/Strings.xml.
            public const int default_notification_channel_id = 2131689472;

            private String()
            {
            }
        }

        public partial class Styleable
        {
            public static int[] ActionBar, ActionBarLayout, ActionMenuItemView, ActionMenuView, ActionMode, ActivityChooserView,
                AlertDialog, AppBarLayout, AppBarLayoutStates, AppBarLayout_Layout, AppCompatImageView,
                AppCompatSeekBar, AppCompatTextHelper, AppCompatTextView, AppCompatTheme, BottomNavigationView,
                BottomSheetBehavior_Layout, ButtonBarLayout, CardView, CirclePageIndicator,
                CollapsingToolbarLayout, CollapsingToolbarLayout_Layout, ColorStateListItem, CompoundButton,
                CoordinatorLayout, CoordinatorLayout_Layout, DesignTheme, DrawerArrowToggle,
                FloatingActionButton, FloatingActionButton_Behavior_Layout, FontFamily, FontFamilyFont,
                ForegroundLinearLayout, LinearLayoutCompat, LinearLayoutCompat_Layout, ListPopupWindow,
                LoadingImageView, LottieAnimationView, MapAttrs, MediaRouteButton, MenuGroup, MenuItem,
                MenuView, NavigationView, PopupWindow, PopupWindowBackgroundState, RecycleListView,
                RecyclerView, ScrimInsetsFrameLayout, ScrollingViewBehavior_Layout, SearchView, SignInButton,
                SnackbarLayout, Spinner, SwitchCompat, TabItem, TabLayout, TextAppearance, TextInputLayout,
                Toolbar, View, ViewBackgroundHelper, ViewPagerIndicator, ViewStubCompat;
        }
    }
}
