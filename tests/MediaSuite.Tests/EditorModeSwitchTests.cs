using SelleVan.Editing;
using SelleVan.EditingUI;
using SelleVan.Movie.Interface;
using Xunit;

namespace MediaSuite.Tests
{
    /// <summary>
    /// The editor (001), the easy/expert mode switch (EditingViewSwitcher, reached from the editing
    /// view's mode texts): a switch to the mode already shown does nothing. A real switch reads the
    /// configuration (WPF types) or opens the project selector (a Window), and the announcement the
    /// editing view model listens to subscribes through the WPF dispatcher: none of these loads here.
    /// </summary>
    [Collection("EditingTitles")]
    public class EditorModeSwitchTests
    {
        [Fact]
        public void ModeSwitchToTheModeAlreadyShownDoesNothing()
        {
            const int titleId = 60611;
            EditTitle title = EditingSolution.Manager.AddEditTitle(titleId);
            int previousTitle = EditingSolution.Manager.CurrentTitleId;
            try
            {
                EditingSolution.Manager.CreateEasyMovie(title);
                EditingSolution.Manager.CreateAdvMovie(title);
                title.ActiveMode = MovieMode.Easy;
                EditingSolution.Manager.CurrentTitleId = titleId;
                EditItem easyMovie = title.EasyMovie;

                Assert.False(EditingViewSwitcher.SwitchEditingMode(true));

                Assert.Equal(MovieMode.Easy, title.ActiveMode);
                Assert.Same(easyMovie, title.EasyMovie);
            }
            finally
            {
                EditingSolution.Manager.RemoveEditTitle(titleId);
                EditingSolution.Manager.CurrentTitleId = previousTitle;
            }
        }
    }
}
