using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using Microsoft.Phone.Controls;
using Microsoft.Devices;

namespace WinPhone7SilverlightDemo
{
    /// <summary>
    /// Plain data item; the constructor stores both strings as given, without null checks.
    /// </summary>
    public class Chair
    {
        public string ChairName { get; set; }
        public string Picture { get; set; }

        public Chair(string chairName, string picture)
        {
            ChairName = chairName;
            Picture = picture;
        }
    }

    public partial class MainPage : PhoneApplicationPage
    {
        public const int SUBTLE_VIBRATE_FEEDBACK_MS = 40;
        private const int STRONG_VIBRATE_FEEDBACK_MS = 100;

        private bool isCurrentConfigRandom = false;
        private static VibrateController vibrateController;

        /// <summary>
        /// The handlers are attached before the lists are filled and randomized, so the first
        /// random selection also fills the preview images.
        /// </summary>
        public MainPage()
        {
            InitializeComponent();

            BackgroundList.SelectionChanged += BackgroundList_SelectionChanged;
            ChairList.SelectionChanged += ChairList_SelectionChanged;

            BackgroundOpacity.ValueChanged += BackgroundOpacity_ValueChanged;

            BackgroundOpacity.ManipulationStarted += AllControls_ManipulationStarted;
            ChairList.ManipulationStarted += AllControls_ManipulationStarted;
            BackgroundList.ManipulationStarted += AllControls_ManipulationStarted;

            FullSizeButton.Click += FullSizeButton_Click;
            RandomizeButton.Click += RandomizeButton_Click;

            // Initialize data
            PopulateData();

            // Pick random configurations to start off with.
            SetUpRandomChair();
        }

        private void PopulateData()
        {
            ChairList.ItemsSource = new List<Chair>() {
                new Chair("Red Chair", "Images/Chairs/redchair.png"),
                new Chair("Brown Chair", "Images/Chairs/brownchair.png"),
                new Chair("Black Chair", "Images/Chairs/blackchair.png")
            };

            BackgroundList.ItemsSource = new List<Background>() {
                new Background("Blue", "Images/Backgrounds/blue.png"),
                new Background("Green", "Images/Backgrounds/green.png"),
                new Background("Orange", "Images/Backgrounds/orange.png"),
				new Background("Purple", "Images/Backgrounds/purple.png")
            };
        }

        private void RandomizeButton_Click(object sender, RoutedEventArgs e)
        {
            SetUpRandomChair();

            PerformVibrate(STRONG_VIBRATE_FEEDBACK_MS);
        }

        /// <summary>
        /// The random flag is set only after all three values are assigned. Each assignment can
        /// raise a change handler that clears the flag, so setting it earlier would be undone.
        /// </summary>
        private void SetUpRandomChair()
        {
            var randomizer = Randomizer.GetRandomizer();
            
            // Next(count) returns 0 to count-1, so the index is always in range once PopulateData
            // has run.
            ChairList.SelectedIndex =                    randomizer.Next(ChairList.Items.Count);
            
            BackgroundList.SelectedIndex =               randomizer.Next(BackgroundList.Items.Count);
            
            // Next's upper bound is exclusive, so the +1 makes Maximum reachable: 0 to 100
            // inclusive with the slider as declared.
            BackgroundOpacity.Value =                    randomizer.Next((int)BackgroundOpacity.Minimum,
                                                                         (int)BackgroundOpacity.Maximum + 1);

            // REMEMBER that this flag was set
            isCurrentConfigRandom = true;
        }

        private void FullSizeButton_Click(object sender, RoutedEventArgs e)
        {
            // These keys must match FullSize.ImportValuesFromQueryString. The int cast drops the
            // fraction, so 35.7 becomes 35. Both lists need a selection, or the casts yield null
            // and the property reads throw.
            string selectionPage =
                string.Format("/FullSize.xaml?chairfile={0}&chairname={1}&backgroundfile={2}&backgroundname={3}&backgroundopacity={4}&israndom={5}",
                                ((Chair)ChairList.SelectedItem).Picture,
                                ((Chair)ChairList.SelectedItem).ChairName,
                                ((Background)BackgroundList.SelectedItem).ImageSource,
                                ((Background)BackgroundList.SelectedItem).BackgroundName,
                                (int)BackgroundOpacity.Value,
                                isCurrentConfigRandom);

            NavigationService.Navigate(new Uri(selectionPage, UriKind.Relative));

            PerformVibrate(SUBTLE_VIBRATE_FEEDBACK_MS);
        }

        private void BackgroundOpacity_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Value divided by Maximum gives 0 to 1, so 35 gives 0.35. This matches FullSize's
            // divide-by-100 only while Maximum stays 100.
            BackgroundThumbPreview.Opacity =
                BackgroundOpacity.Value / BackgroundOpacity.Maximum;

            // OK, so yeah, this is hacky, but the way the business logic in my app works
            // is: The button clicks check to see if you just made a configuration change.
            // When a user has off on his own, this flag will be unset by the image loading
            // events. When he hasn't, that flag will be maintained.
            isCurrentConfigRandom = false;
        }

        private void ChairList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Uri chairPreview = new Uri(((Chair)ChairList.SelectedItem).Picture,
                                       UriKind.Relative);

            ChairThumbPreview.Source = new BitmapImage(chairPreview);

            // OK, so yeah, this is hacky, but the way the business logic in my app works
            // is: The button clicks check to see if you just made a configuration change.
            // When a user has off on his own, this flag will be unset by the image loading
            // events. When he hasn't, that flag will be maintained.
            isCurrentConfigRandom = false;
        }

        private void BackgroundList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Uri backgroundPreview = new Uri(((Background)BackgroundList.SelectedItem).ImageSource,
                                            UriKind.Relative);

            BackgroundThumbPreview.Source = new BitmapImage(backgroundPreview);

            // OK, so yeah, this is hacky, but the way the business logic in my app works
            // is: The button clicks check to see if you just made a configuration change.
            // When a user has off on his own, this flag will be unset by the image loading
            // events. When he hasn't, that flag will be maintained.
            isCurrentConfigRandom = false;
        }

        /// <summary>
        /// This gives a short vibration when a touch starts on the slider or either list.
        /// </summary>
        private static void AllControls_ManipulationStarted(object sender, System.Windows.Input.ManipulationStartedEventArgs e)
        {
            PerformVibrate(SUBTLE_VIBRATE_FEEDBACK_MS);
        }

        /// <summary>
        /// This is public static so FullSize can call it. It fetches VibrateController.Default on
        /// every call.
        /// </summary>
        public static void PerformVibrate(int ms)
        {
            vibrateController = VibrateController.Default;
            vibrateController.Start(TimeSpan.FromMilliseconds(ms));
        }
    }
}
