/*
 * Builds a disclaimer paragraph from a localized template, inserting two bold hyperlinks that open
 * the privacy policy and the terms pages. Agree closes the dialog with DialogResult true and
 * Cancel closes it with false.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using Ellemex.Framework.UXLibrary.Controls;
using SelleVan.Common;
using NVResources = SelleVan.NVResources;

namespace SelleVan.EditingUI
{
    public partial class SpeechRecognitionDisclaimerDlg : ToolWindow
    {
        /// <summary>
        /// Each of these two addresses is opened with Process.Start when its matching hyperlink is
        /// clicked.
        /// </summary>
        private const string PrivacyPolicyUrl = "https://www.company.example/enu/corp-legal/privacy.php";
        private const string TermsConditionsUrl = "https://www.company.example/eng/corp-legal/terms-conditions.php";

        public SpeechRecognitionDisclaimerDlg()
        {
            InitializeComponent();

            Owner = AppSolution.MainWindow;

            BuildDisclaimerText();
        }

        private void BuildDisclaimerText()
        {
            var linkBrush = new SolidColorBrush(
                Color.FromArgb(0xFF, 0x0D, 0x6E, 0xFD));

            var template = NVResources.Strings.GetString("EditingUI.SpeechRecognitionDisclaimer");
            // The template marks the privacy link with {0} and the terms link with {1}; splitting
            // on both markers gives the text around them. For "A {0} B {1} C" the segments are "A
            // ", " B " and " C".
            var segments = template.Split(new string[] { "{0}", "{1}" }, StringSplitOptions.None);

            var privacyLinkText = NVResources.Strings.GetString("EditingUI.SpeechRecognitionPrivacyPolicy");
            var termsLinkText = NVResources.Strings.GetString("EditingUI.SpeechRecognitionTermsConditions");

            var privacyLink = new Hyperlink(new Run(privacyLinkText))
            {
                FontWeight = FontWeights.Bold,
                Foreground = linkBrush
            };
            privacyLink.Click += (s, e) => Process.Start(PrivacyPolicyUrl);

            var termsLink = new Hyperlink(new Run(termsLinkText))
            {
                FontWeight = FontWeights.Bold,
                Foreground = linkBrush
            };
            termsLink.Click += (s, e) => Process.Start(TermsConditionsUrl);

            // Missing segments become empty runs, so a template without markers still shows both
            // links, placed after its whole text. The markers' order in the template is not
            // checked, because the privacy link is always inserted first.
            DisclaimerText.Inlines.Add(new Run(segments.Length > 0 ? segments[0] : string.Empty));
            DisclaimerText.Inlines.Add(privacyLink);
            DisclaimerText.Inlines.Add(new Run(segments.Length > 1 ? segments[1] : string.Empty));
            DisclaimerText.Inlines.Add(termsLink);
            DisclaimerText.Inlines.Add(new Run(segments.Length > 2 ? segments[2] : string.Empty));
        }

        private void AgreeButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
