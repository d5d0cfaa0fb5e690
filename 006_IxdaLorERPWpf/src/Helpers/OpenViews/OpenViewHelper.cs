/*
 * Chooses and opens the sales, purchase, recovered-transaction and item screens that match the
 * running configuration. Most methods branch on a byte or int value from
 * IxdaLorApp.ERPSettingProperty, and the sales paths first test whether
 * IxdaLorApp.Activity.Profile.Domain is ShipChandling, which takes priority over that setting.
 * Results reach the screen in three ways: a maximized modal window shown with ShowDialog, a tab
 * opened through TabHost.Open under a string key, or an ActionTabItem or form object returned for
 * the caller to place. Recovered-transaction screens are chosen instead by boolean flags read from
 * the settings service, which count as false whenever they cannot be read.
 */
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.Helpers.Background;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.ManualRecoveredPurchases;
using IxdaLor.ERP.Wpf.View.ManualRecoveredSales;
using IxdaLor.ERP.Wpf.View.PurchaseInvoices;
using IxdaLor.ERP.Wpf.View.RecoveredPurchases;
using IxdaLor.ERP.Wpf.View.RecoveredSales;
using IxdaLor.ERP.Wpf.View.SalesInvoices;
using IxdaLor.ERP.Wpf.View.ShipChandling;
using IxdaLor.ERP.Wpf.View.TouchSalesInvoice.FirstTouchSalesInvoice;
using IxdaLor.ERP.Wpf.View.TouchSalesInvoice.SecondTouchSalesInvoice;
using IxdaLor.ERP.Wpf.ViewModel;
using System;
using System.Windows;


namespace IxdaLor.ERP.Wpf.Helpers.OpenViews
{
    using IxdaLor.ERP.Core.Models.Enum;
    using IxdaLor.ERP.Wpf.View.Item;
    using IxdaLor.ERP.Wpf.ViewModel.ItemNearFinishs;
    using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
    using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Has only static members and no fields; each call rereads the settings, so a changed setting
    /// applies from the next call.
    /// </summary>
    public class OpenViewHelper
    {
        /// <summary>
        /// Shows the new-sales-invoice screen as a modal dialog and returns only after the user
        /// closes it. items, when given, goes to the chosen form's constructor, and the null
        /// default is passed straight through.
        /// </summary>
        public static void OpenAppropriateSalesInvoiceView(List<InputDetailGridRow> items = null)
        {
            // Ship activity uses the unified form directly
            if (IxdaLorApp.Activity.Profile.Domain == ActivityDomain.ShipChandling)
            {
                // For ShipChandling, SalesFormFactory.CreateNew tests the domain again and returns
                // a ShipSalesInvoiceForm, so this branch ignores the SalesInvoiceType setting.
                var shipContent = SalesFormFactory.CreateNew(items);
                var window = new Window
                {
                    Title = TranslationSource.Instance["SalesInvoiceTabTitle"],
                    Content = shipContent,
                    Icon = ImageExtentsion.GetImageSource("logo_1.png"),
                    Background = BackgroundHelper.GetImageBrush(),
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    WindowState = WindowState.Maximized,
                };
                // ShowDialog blocks until the window closes; the return keeps the setting-based
                // switch below from opening a second window.
                window.ShowDialog();
                return;
            }

            // Other activities use the setting-based views
            switch (IxdaLorApp.ERPSettingProperty.SalesInvoiceType)
            {
                // The setting is held as a byte, so each enum member is cast to byte for the
                // comparison; a value matching none of the listed members falls to the default
                // branch.
                case (byte)Core.Models.Enums.SalesInvoiceViewType.SmallSizeInvoice:
                    // Original view
                    var salesInvoicesForm = new SalesInvoicesForm2(items);
                    var test = new Window
                    {
                        Title = TranslationSource.Instance["SalesInvoiceTabTitle"],
                        Content = salesInvoicesForm,
                        Icon = ImageExtentsion.GetImageSource("logo_1.png"),
                        Background = BackgroundHelper.GetImageBrush(),
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        WindowState = WindowState.Maximized,
                    };
                    test.ShowDialog();
                    break;

                // The tab view goes to the FirstTouch constructor, and its Content is also
                // assigned through a nested initializer, which sets Content on the window's
                // existing SalesContent object instead of replacing that object.
                case (byte)Core.Models.Enums.SalesInvoiceViewType.SmallSizeTouchInvoice:
                    // First touch view
                    var firstTabView = new FirstTabView(items);
                    var firstTouchWindow = new FirstTouch(firstTabView)
                    {
                        Title = TranslationSource.Instance["SalesInvoiceTabTitle"],
                        Icon = ImageExtentsion.GetImageSource("logo_1.png"),
                        Background = BackgroundHelper.GetImageBrush(),
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        WindowState = WindowState.Maximized,
                        SalesContent = { Content = firstTabView.Content },
                    };
                    firstTouchWindow.ShowDialog();
                    break;

                // Same arrangement as the first touch view, with a SecondTabView hosted in a
                // SecoundTouch window.
                case (byte)Core.Models.Enums.SalesInvoiceViewType.BigSizeTouchInvoice:
                    // Second touch view
                    var secondTabView = new SecondTabView(items);
                    var secondTouchWindow = new SecoundTouch(secondTabView)
                    {
                        Title = TranslationSource.Instance["SalesInvoiceTabTitle"],
                        Icon = ImageExtentsion.GetImageSource("logo_1.png"),
                        Background = BackgroundHelper.GetImageBrush(),
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        WindowState = WindowState.Maximized,
                        SalesContent = { Content = secondTabView.Content },
                    };
                    secondTouchWindow.ShowDialog();
                    break;

                // Only non-ship activities reach this branch, so SalesFormFactory.CreateNew
                // returns a SplitSalesInvoiceForm when SalesInvoiceType equals SplitInvoice and a
                // SecondSalesInvoiceForm otherwise.
                default:
                    // Content setting: use factory for appropriate content
                    var content = SalesFormFactory.CreateNew(items);
                    var windowForContent = new Window
                    {
                        Title = TranslationSource.Instance["SalesInvoiceTabTitle"],
                        Content = content,
                        Icon = ImageExtentsion.GetImageSource("logo_1.png"),
                        Background = BackgroundHelper.GetImageBrush(),
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        WindowState = WindowState.Maximized,
                    };
                    windowForContent.ShowDialog();
                    break;
            }
        }

        /// <summary>
        /// Maps PurchaseInvoiceViewType to one of six PurchaseInvoicesFormBase subclasses, here
        /// with a blank form; the three overloads share this mapping and differ only in constructor
        /// arguments. Any value not listed gets PurchaseInvoicesFormFourd.
        /// </summary>
        public static PurchaseInvoicesFormBase CreatePurchaseInvoiceView()
        {
            return IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType switch
            {
                (byte)Core.Models.Enums.PurchaseInvoiceViewType.SplitPurchaseInvoiceView => new PurchaseInvoicesFormSplit(),
                (byte)Core.Models.Enums.PurchaseInvoiceViewType.FirstPurchaseInvoiceView => new PurchaseInvoicesFormFirst(),
                (byte)Core.Models.Enums.PurchaseInvoiceViewType.FivetPurchaseInvoiceView => new PurchaseInvoicesFormFivet(),
                (byte)Core.Models.Enums.PurchaseInvoiceViewType.SecondPurchaseInvoiceView => new PurchaseInvoicesFormSecond(),
                (byte)Core.Models.Enums.PurchaseInvoiceViewType.TherdPurchaseInvoiceView => new PurchaseInvoicesFormTherd(),
                _ => new PurchaseInvoicesFormFourd(),
            };
        }

        /// <summary>
        /// Creates the same form type as the parameterless overload, handing it id, isCreate and
        /// indexViewModel; the form is returned, not displayed.
        /// </summary>
        public static PurchaseInvoicesFormBase CreatePurchaseInvoiceView(Guid id, bool isCreate, ViewModel.PurchaseInvoices.IndexViewModel indexViewModel)
        {
            return IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType switch
            {
                (byte)Core.Models.Enums.PurchaseInvoiceViewType.SplitPurchaseInvoiceView => new PurchaseInvoicesFormSplit(id, isCreate, indexViewModel),
                (byte)Core.Models.Enums.PurchaseInvoiceViewType.FirstPurchaseInvoiceView => new PurchaseInvoicesFormFirst(id, isCreate, indexViewModel),
                (byte)Core.Models.Enums.PurchaseInvoiceViewType.FivetPurchaseInvoiceView => new PurchaseInvoicesFormFivet(id, isCreate, indexViewModel),
                (byte)Core.Models.Enums.PurchaseInvoiceViewType.SecondPurchaseInvoiceView => new PurchaseInvoicesFormSecond(id, isCreate, indexViewModel),
                (byte)Core.Models.Enums.PurchaseInvoiceViewType.TherdPurchaseInvoiceView => new PurchaseInvoicesFormTherd(id, isCreate, indexViewModel),
                _ => new PurchaseInvoicesFormFourd(id, isCreate, indexViewModel),
            };
        }

        /// <summary>
        /// Creates the configured purchase form with the near-finish item rows given to its
        /// constructor.
        /// </summary>
        public static PurchaseInvoicesFormBase CreatePurchaseInvoiceView(List<ItemNearFinishGridRow> itemNearFinishGridRows)
        {
            return IxdaLorApp.ERPSettingProperty.PurchaseInvoiceViewType switch
            {
                (byte)Core.Models.Enums.PurchaseInvoiceViewType.SplitPurchaseInvoiceView => new PurchaseInvoicesFormSplit(itemNearFinishGridRows),
                (byte)Core.Models.Enums.PurchaseInvoiceViewType.FirstPurchaseInvoiceView => new PurchaseInvoicesFormFirst(itemNearFinishGridRows),
                (byte)Core.Models.Enums.PurchaseInvoiceViewType.FivetPurchaseInvoiceView => new PurchaseInvoicesFormFivet(itemNearFinishGridRows),
                (byte)Core.Models.Enums.PurchaseInvoiceViewType.SecondPurchaseInvoiceView => new PurchaseInvoicesFormSecond(itemNearFinishGridRows),
                (byte)Core.Models.Enums.PurchaseInvoiceViewType.TherdPurchaseInvoiceView => new PurchaseInvoicesFormTherd(itemNearFinishGridRows),
                _ => new PurchaseInvoicesFormFourd(itemNearFinishGridRows),
            };
        }

        /// <summary>
        /// Builds an edit tab for an existing sales invoice and returns it without opening it. The
        /// ShipChandling branch uses SalesFormFactory.CreateForEdit, which returns a
        /// ShipSalesInvoiceForm for that domain; every other activity gets a SecondTabView whatever
        /// SalesInvoiceType holds. Both headers are fixed identifiers, not translated titles.
        /// </summary>
        public static ActionTabItem OpenAppropriateSalesInvoiceViewForUpdate(Guid saleInvoiceId, bool isEditProcess)
        {
            // Ship activity uses the unified form directly
            if (IxdaLorApp.Activity.Profile.Domain == ActivityDomain.ShipChandling)
            {
                return new ActionTabItem
                {
                    Header = "ShipSalesInvoiceForm",
                    Content = SalesFormFactory.CreateForEdit(saleInvoiceId, isEditProcess)
                };
            }

            // Other activities use the second touch view
            return new ActionTabItem
            {
                Header = "SecondTabView",
                Content = new SecondTabView(saleInvoiceId, isEditProcess)
            };
        }

        /// <summary>
        /// Returns the tab key, a newly built view and a translated title for the recovered-sales
        /// screen; the manual and standard forms use different keys.
        /// </summary>
        public static (string Key, UserControl View, string Title) GetAppropriateRecoveredSaleView()
        {
            // The manual form is chosen only when the setting reads true; a missing, unreadable or
            // failing setting yields false and the standard form.
            if (ReadFlag("ManualRecoveredSale.Enabled", false))
            {
                return ("ManualRecoveredSaleForm", new ManualRecoveredSaleForm(), TranslationSource.Instance["ManualRecoveredSaleTabTitle"]);
            }

            return ("RecoveredSalesForm", new RecoveredSalesForm(), TranslationSource.Instance["RecoveredSalesTabTitle"]);
        }

        /// <summary>
        /// Mirrors the recovered-sale choice for purchases, driven by the
        /// ManualRecoveredPurchase.Enabled flag.
        /// </summary>
        public static (string Key, UserControl View, string Title) GetAppropriateRecoveredPurchaseView()
        {
            if (ReadFlag("ManualRecoveredPurchase.Enabled", false))
            {
                return ("ManualRecoveredPurchaseForm", new ManualRecoveredPurchaseForm(), TranslationSource.Instance["ManualRecoveredPurchaseTabTitle"]);
            }

            return ("RecoveredPurchaseForm", new RecoveredPurchaseForm(), TranslationSource.Instance["RecoveredPurchaseInvoiceTabTitle"]);
        }

        /// <summary>
        /// Resolves the recovered-sale view and hands key, view and title straight to TabHost.Open.
        /// </summary>
        public static void OpenAppropriateRecoveredSaleView()
        {
            var (key, view, title) = GetAppropriateRecoveredSaleView();
            TabHost.Open(key, view, title, true);
        }

        public static void OpenAppropriateRecoveredPurchaseView()
        {
            var (key, view, title) = GetAppropriateRecoveredPurchaseView();
            TabHost.Open(key, view, title, true);
        }

        /// <summary>
        /// Reads a boolean setting without letting an exception escape. The null-conditional
        /// operators return defaultValue when ServiceProviderHelper.ServiceProvider is null or
        /// ISettingsService is not registered, since GetService then returns null; the as cast
        /// gives null for an object of another type; and the catch returns defaultValue for any
        /// exception from resolution or from Get.
        /// </summary>
        private static bool ReadFlag(string key, bool defaultValue)
        {
            try
            {
                var service = ServiceProviderHelper.ServiceProvider?.GetService(typeof(IxdaLor.ERP.Application.Contracts.ISettingsService)) as IxdaLor.ERP.Application.Contracts.ISettingsService;
                return service?.Get<bool>(key, defaultValue) ?? defaultValue;
            }
            catch
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Builds a tab for creating a new item, passing Guid.Empty and a fresh IndexViewModel to
        /// the form. ItemViewType 0 gives PiceForm, 1 BoxForm, 2 ClothesBoxForm, and any other
        /// value falls back to BoxForm; every item method in this class uses this same mapping.
        /// </summary>
        public static ActionTabItem GetAppropriateItemView()
        {
            return IxdaLorApp.ERPSettingProperty.ItemViewType switch
            {
                0 => new ActionTabItem()
                {
                    Header = "PiceForm",
                    Content = new PiceForm(Guid.Empty, new ViewModel.ItemComponent.Item.IndexViewModel()),
                },
                1 => new ActionTabItem()
                {
                    Header = "BoxForm",
                    Content = new BoxForm(Guid.Empty, new ViewModel.ItemComponent.Item.IndexViewModel()),
                },
                2 => new ActionTabItem()
                {
                    Header = "ClothesBoxForm",
                    Content = new ClothesBoxForm(Guid.Empty, new ViewModel.ItemComponent.Item.IndexViewModel()),
                },
                _ => new ActionTabItem()
                {
                    Header = "BoxForm",
                    Content = new BoxForm(Guid.Empty, new ViewModel.ItemComponent.Item.IndexViewModel()),
                },
            };
        }

        /// <summary>
        /// Opens an edit tab for one item, or brings forward the one already open, so repeated
        /// calls for the same item select that tab instead of adding more.
        /// </summary>
        public static void OpenAppropriateEditItemView(Guid itemId, ViewModel.ItemComponent.Item.IndexViewModel viewModel)
        {
            // Both overloads build this same key from the item id, so a tab opened by either one
            // is found by the other.
            var key = $"ItemFormEdit:{itemId}";
            // When TabPanelViewModel.Current is null the lookup gives null and the method goes on
            // to open a new tab.
            var existing = TabPanelViewModel.Current?.WorkspaceTabs.FirstOrDefault(t => t.Key == key);
            if (existing != null)
            {
                // existing is non-null only if Current was non-null during the lookup, which is
                // what the ! relies on.
                TabPanelViewModel.Current!.SelectedWorkspaceTab = existing;
                return;
            }

            // The form is created only when no tab exists, so a reused tab keeps the view model it
            // was first opened with rather than the one passed now.
            UserControl content = IxdaLorApp.ERPSettingProperty.ItemViewType switch
            {
                0 => new PiceForm(itemId, viewModel),
                1 => new BoxForm(itemId, viewModel),
                2 => new ClothesBoxForm(itemId, viewModel),
                _ => new BoxForm(itemId, viewModel),
            };
            TabHost.Open(key, content, TranslationSource.Instance["EditItemTabTitle"], true);
        }

        /// <summary>
        /// Same key and lookup as the overload above, but the form is built from the item id alone.
        /// </summary>
        public static void OpenAppropriateEditItemView(Guid itemId)
        {
            var key = $"ItemFormEdit:{itemId}";
            var existing = TabPanelViewModel.Current?.WorkspaceTabs.FirstOrDefault(t => t.Key == key);
            if (existing != null)
            {
                TabPanelViewModel.Current!.SelectedWorkspaceTab = existing;
                return;
            }

            UserControl content = IxdaLorApp.ERPSettingProperty.ItemViewType switch
            {
                0 => new PiceForm(itemId),
                1 => new BoxForm(itemId),
                2 => new ClothesBoxForm(itemId),
                _ => new BoxForm(itemId),
            };
            TabHost.Open(key, content, TranslationSource.Instance["EditItemTabTitle"], true);
        }

        /// <summary>
        /// Builds an item tab for use from a purchase invoice form view model and returns it
        /// without opening it. isOregienOrNot reaches PiceForm and BoxForm but is not passed to
        /// ClothesBoxForm.
        /// </summary>
        public static ActionTabItem GetAppropriateItemViewFromOtherWindow(Guid Id, ViewModel.ItemComponent.Item.IndexViewModel indexView, ViewModel.PurchaseInvoices.FormViewModel formViewModel, bool isBarcodeNotName = false, bool isOregienOrNot = false)
        {
            return IxdaLorApp.ERPSettingProperty.ItemViewType switch
            {
                0 => new ActionTabItem()
                {
                    Header = "PiceForm",
                    Content = new PiceForm(Id, indexView, formViewModel, isBarcodeNotName, isOregienOrNot),
                },
                1 => new ActionTabItem()
                {
                    Header = "BoxForm",
                    Content = new BoxForm(Id, indexView, formViewModel, isBarcodeNotName, isOregienOrNot),
                },
                2 => new ActionTabItem()
                {
                    Header = "ClothesBoxForm",
                    Content = new ClothesBoxForm(Id, indexView, formViewModel, isBarcodeNotName),
                },
                _ => new ActionTabItem()
                {
                    Header = "BoxForm",
                    Content = new BoxForm(Id, indexView, formViewModel, isBarcodeNotName, isOregienOrNot),
                },
            };
        }

        /// <summary>
        /// Same mapping for a FirstFormViewModel, except that isBarcodeNotName has no default here;
        /// which overload runs depends on the static type of formViewModel.
        /// </summary>
        public static ActionTabItem GetAppropriateItemViewFromOtherWindow(Guid Id, ViewModel.ItemComponent.Item.IndexViewModel indexView, ViewModel.PurchaseFirstProductos.FirstFormViewModel formViewModel, bool isBarcodeNotName, bool isOregienOrNot = false)
        {
            return IxdaLorApp.ERPSettingProperty.ItemViewType switch
            {
                0 => new ActionTabItem()
                {
                    Header = "PiceForm",
                    Content = new PiceForm(Id, indexView, formViewModel, isBarcodeNotName, isOregienOrNot),
                },
                1 => new ActionTabItem()
                {
                    Header = "BoxForm",
                    Content = new BoxForm(Id, indexView, formViewModel, isBarcodeNotName, isOregienOrNot),
                },
                2 => new ActionTabItem()
                {
                    Header = "ClothesBoxForm",
                    Content = new ClothesBoxForm(Id, indexView, formViewModel, isBarcodeNotName),
                },
                _ => new ActionTabItem()
                {
                    Header = "BoxForm",
                    Content = new BoxForm(Id, indexView, formViewModel, isBarcodeNotName, isOregienOrNot),
                },
            };
        }

        /// <summary>
        /// Despite its name this only builds and returns the tab item; each form receives just the
        /// import view model.
        /// </summary>
        public static ActionTabItem OpenItemViewFromItemListInPurshase(FormImportViewModel viewModel)
        {
            return IxdaLorApp.ERPSettingProperty.ItemViewType switch
            {
                0 => new ActionTabItem()
                {
                    Header = "PiceForm",
                    Content = new PiceForm(viewModel),
                },
                1 => new ActionTabItem()
                {
                    Header = "BoxForm",
                    Content = new BoxForm(viewModel),
                },
                2 => new ActionTabItem()
                {
                    Header = "ClothesBoxForm",
                    Content = new ClothesBoxForm(viewModel),
                },
                _ => new ActionTabItem()
                {
                    Header = "BoxForm",
                    Content = new BoxForm(viewModel),
                },
            };
        }

        /// <summary>
        /// Variant for a sales SecondFormViewModel in which both flags are required; again only
        /// PiceForm and BoxForm receive isOregienOrNot.
        /// </summary>
        public static ActionTabItem GetAppropriateItemViewFromOtherWindow(Guid Id, ViewModel.ItemComponent.Item.IndexViewModel indexView, ViewModel.SalesInvoices.SecondFormViewModel formViewModel, bool isBarcodeNotName, bool isOregienOrNot)
        {
            return IxdaLorApp.ERPSettingProperty.ItemViewType switch
            {
                0 => new ActionTabItem()
                {
                    Header = "PiceForm",
                    Content = new PiceForm(Id, indexView, formViewModel, isBarcodeNotName, isOregienOrNot),
                },
                1 => new ActionTabItem()
                {
                    Header = "BoxForm",
                    Content = new BoxForm(Id, indexView, formViewModel, isBarcodeNotName, isOregienOrNot),
                },
                2 => new ActionTabItem()
                {
                    Header = "ClothesBoxForm",
                    Content = new ClothesBoxForm(Id, indexView, formViewModel, isBarcodeNotName),
                },
                _ => new ActionTabItem()
                {
                    Header = "BoxForm",
                    Content = new BoxForm(Id, indexView, formViewModel, isBarcodeNotName, isOregienOrNot),
                },
            };
        }
    }
}
