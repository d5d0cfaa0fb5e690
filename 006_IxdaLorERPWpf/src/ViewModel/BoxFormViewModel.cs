/*
 * Form view model with a selectable picture. ItemImage starts as a packaged placeholder image, and
 * the UploadItemImage command opens a file dialog and replaces it with the chosen file's URI,
 * raising a change each time.
 */
using System;
using System.ComponentModel;
using JetBrains.Annotations;
using IxdaLor.ERP.Wpf.Commands;
using Microsoft.Win32;
using System.Runtime.CompilerServices;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.ViewModel;

public class BoxFormViewModel : INotifyPropertyChanged
{
    public BoxFormViewModel()
    {
        UploadItemImage = new ActionCommand(UploadItemImageFromSystem);
        // Pack URI to the application's embedded camera image, shown until a file is picked.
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
        // Three filter entries. The first combines JPEG and PNG, so both kinds are listed by
        // default.
        open_dlg.Filter = "All supported graphics|*.jpg;*.jpeg;*.png|" +
                          "JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg|" +
                          "Portable Network Graphic (*.png)|*.png";

        // Cancelling the dialog leaves ItemImage unchanged.
        if (open_dlg.ShowDialog() == true)
        {
            ItemImage = new Uri(open_dlg.FileName).ToString();
        }
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
