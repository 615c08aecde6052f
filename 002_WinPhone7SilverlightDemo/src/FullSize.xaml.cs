/*
 * Shows the chair and background chosen on MainPage at full size, taking every setting from the
 * navigation query string once the page has loaded. The loaded handler imports the values into
 * fields first, then sets the two images and the background opacity, then the title and credit
 * labels, so the import must run before the other two steps. Both back buttons give a subtle
 * vibration, and only the on-screen one navigates back itself.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Microsoft.Phone.Controls;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace WinPhone7SilverlightDemo
{
    public partial class FullSize : PhoneApplicationPage
    {
        string chairFile;
        string chairName;

        string backgroundFile;
        string backgroundName;
        /// <summary>
        /// Whole percent as sent in the query string; it is divided by 100 when applied to the
        /// image.
        /// </summary>
        int backgroundOpacity;
        /// <summary>
        /// True when MainPage's settings came from its randomizer with no later user change; it
        /// chooses the credit line.
        /// </summary>
        bool isRandom;

        public FullSize()
        {
            InitializeComponent();
            // Values are read in Loaded, after navigation has supplied the query string.
            Loaded += FullSize_Loaded;
            SoftBackButton.Click += SoftBackButton_Click;
            // The hard back key only vibrates and does not cancel the event, so the frame's own
            // back navigation still runs.
            BackKeyPress += HardBackButton_Click;
        }

        private void FullSize_Loaded(object sender, RoutedEventArgs e)
        {
            ImportValuesFromQueryString();

            UpdateFullSizeImages();

            UpdateTitleAndArtistLabels();
        }

        private void ImportValuesFromQueryString()
        {
            // MainPage's FullSizeButton_Click always sends all six keys; a missing key, or an
            // opacity or flag that fails to parse, throws here.
            chairFile = NavigationContext.QueryString["chairfile"];
            chairName = NavigationContext.QueryString["chairname"];

            backgroundFile = NavigationContext.QueryString["backgroundfile"];
            backgroundName = NavigationContext.QueryString["backgroundname"];

            backgroundOpacity = Int32.Parse(NavigationContext.QueryString["backgroundopacity"]);

            isRandom = Boolean.Parse(NavigationContext.QueryString["israndom"]);
        }

        private void UpdateFullSizeImages()
        {
            ChairFullSize.Source = new BitmapImage(new Uri(chairFile, UriKind.Relative));
            BackgroundFullSize.Source = new BitmapImage(new Uri(backgroundFile, UriKind.Relative));

            // Dividing by a float avoids integer division, so 75 becomes 0.75 rather than 0.
            BackgroundFullSize.Opacity = (backgroundOpacity / 100f);
        }

        private void UpdateTitleAndArtistLabels()
        {
            // For example, Red Chair, 75 and Blue give "Red Chair on 75% Blue Background".
            TitleText.Text = String.Format("{0} on {1}% {2} Background",
                                           chairName,
                                           backgroundOpacity,
                                           backgroundName);

            BuiltByText.Text = isRandom ? "The .NET Random class" : "Artistic User";
        }

        private static void HardBackButton_Click(object sender, CancelEventArgs e)
        {
            LogBackButtonClick("Hard Back Button");
        }

        private void SoftBackButton_Click(object sender, RoutedEventArgs e)
        {
            LogBackButtonClick("Soft Back Button");

            // Guarded because GoBack throws when the back stack is empty.
            if (NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        /// <summary>
        /// Both back buttons give MainPage's subtle vibration feedback.
        /// </summary>
        private static void LogBackButtonClick(string WhichButton)
        {
            MainPage.PerformVibrate(MainPage.SUBTLE_VIBRATE_FEEDBACK_MS);
        }

        private IDictionary<string, string> ImageConfigurationInformation()
        {
            // Re-reads the query string so the fields hold current values even if Loaded has not
            // run yet.
            ImportValuesFromQueryString();

            Dictionary<string, string> config = new Dictionary<string, string>();

            config.Add("Chair", chairName);
            config.Add("Background Color", backgroundName);
            config.Add("Opacity", backgroundOpacity.ToString());

            // Dictionary.Add throws on a repeated key, so these formatted keys must stay distinct
            // from the fixed ones.
            config.Add(String.Format("{0}: Background Settings", chairName),
                       String.Format("{0} - {1} Opacity", backgroundName, OpacityPercentToString(backgroundOpacity)));

            config.Add(String.Format("{0} Background: Opacity Settings", backgroundName),
                       backgroundOpacity.ToString());
            
            config.Add("Artist",
                       isRandom ? "The .NET Random class" : "Artistic User");
            
            return config;
        }

        private static string OpacityPercentToString(int roundedOpacityPercent)
        {
            // Bands of 20: 75 gives High, exactly 80 gives Very High, and anything below 20,
            // negatives included, gives Very Low.
            if (roundedOpacityPercent < 20)
            {
                return "Very Low";
            }

            if (roundedOpacityPercent < 40)
            {
                return "Low";
            }

            if (roundedOpacityPercent < 60)
            {
                return "Medium";
            }

            if (roundedOpacityPercent < 80)
            {
                return "High";
            }

            return "Very High";
        }

    }
}
