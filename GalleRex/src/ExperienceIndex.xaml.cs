/*
 * Builds a table of scenarios when the window is created: one grid row per entry from
 * GalleRexCalculator.GetScenariosDetail, holding its name, its right-aligned score and an image
 * chosen by that score. The remaining handlers close the window when the left button is released
 * over the close button, and switch that button's text colour between gray and black as the mouse
 * enters and leaves the window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GalleRex
{
    public partial class ExperienceIndex : Window
    {
        public ExperienceIndex()
        {
            InitializeComponent();

            // Row counter that advances once per entry, so row i is always the RowDefinition added
            // in the same pass.
            int i = 0;

            var scenariosDetail = GalleRexCalculator.GetScenariosDetail();

            foreach (var detail in scenariosDetail)
            {
                var rowDefinition = new RowDefinition();
                grdBody.RowDefinitions.Add(rowDefinition);

                var nameTextBlock = new TextBlock { Text = detail.ScenarioName };
                Grid.SetRow(nameTextBlock, i);
                Grid.SetColumn(nameTextBlock, 0);
                grdBody.Children.Add(nameTextBlock);

                var scoreTextBlock = new TextBlock { Text = detail.Score.ToString(), 
                        HorizontalAlignment = HorizontalAlignment.Right };
                Grid.SetRow(scoreTextBlock, i);
                Grid.SetColumn(scoreTextBlock, 1);
                grdBody.Children.Add(scoreTextBlock);

                // Scores above 5 show OK.png and scores of 5 or less show KO.png, so 6 gives OK
                // and exactly 5 gives KO.
                var thumb = new Image
                {
                    Source = new System.Windows.Media.Imaging.BitmapImage(
                        new System.Uri(detail.Score > 5 ? "pack://application:,,,/Resources/Images/OK.png" : 
                            "pack://application:,,,/Resources/Images/KO.png"))
                };
                Grid.SetRow(thumb, i);
                Grid.SetColumn(thumb, 2);
                grdBody.Children.Add(thumb);

                ++i;
            }
        }

        private void CloseButtonMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Close();
        }

        private void Window_MouseEnter(object sender, MouseEventArgs e)
        {
            CloseButton.Foreground = Brushes.Gray;
        }

        private void Window_MouseLeave(object sender, MouseEventArgs e)
        {
            CloseButton.Foreground = Brushes.Black;
        }
    }
}
