/*
 * Binds the media library page to a new MediaLibraryPageViewModel as soon as its XAML is loaded,
 * so bindings resolve against it.
 */
using ScreenRecorder.ViewModels.MediaLibrary;
using System.Windows;
using System.Windows.Controls;

namespace ScreenRecorder.Pages
{
    /// <summary>
    /// Interaction logic for MediaLibraryPage.xaml
    /// </summary>
    public partial class MediaLibraryPage : UserControl
     {
        public MediaLibraryPage()
        {
            InitializeComponent();
            this.DataContext = new MediaLibraryPageViewModel();
        }
    }
}
