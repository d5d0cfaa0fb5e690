/*
 * View model for a form whose picture can be chosen from disk. ItemImage starts as a packaged
 * placeholder image, and the UploadItemImage command opens a file dialog and replaces it with the
 * chosen file's URI, raising a change notification.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using JetBrains.Annotations;
using IxdaLor.ERP.Wpf.Commands;
using Microsoft.Win32;

namespace IxdaLor.ERP.Wpf.ViewModel;

public class MarketersFormViewModel : INotifyPropertyChanged
{
    public MarketersFormViewModel()
    {
        UploadItemImage = new ActionCommand(UploadItemImageFromSystem);
        // Pack URI to the embedded camera image, displayed until the user picks a file.
        ItemImage = "pack://application:,,,/Image/camera.jpg";
    }

    public ICommand UploadItemImage { get; private set; }
    private string itemImage;

    public string ItemImage
    {
        get { return itemImage; }
        set
        {
            itemImage = value;
            OnPropertyChanged("ItemImage");
        }
    }

    private void UploadItemImageFromSystem()
    {
        OpenFileDialog open_dlg = new OpenFileDialog();
        open_dlg.Title = "Select a image";
        // The first filter entry combines JPEG and PNG, and the other two show one format each.
        open_dlg.Filter = "All supported graphics|*.jpg;*.jpeg;*.png|" +
                       "JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg|" +
                       "Portable Network Graphic (*.png)|*.png";

        // ShowDialog returns a nullable bool, so only an explicit true (a confirmed pick) changes
        // the image.
        if (open_dlg.ShowDialog() == true)
        {
            ItemImage = new Uri(open_dlg.FileName).ToString();
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
