/*
 * Provides the status page's actions: saving a label PDF and opening it, downloading the order's
 * package photos into a titled gallery, resending the order SMS, opening messaging links, and
 * offering the country's customer service contacts in a choice dialog. The PDF and gallery actions
 * report their failures through DisplayError instead of throwing, and return a bool that says
 * whether the content was produced and shown.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using WelnoLin.Classes;
using WelnoLin.Helpers;
using WelnoLin.Views.Pages.Aux;
using WelnoLin.Views.Pages.Express;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using static WelnoLin.Classes.Constants.BasicClasses;
using static WelnoLin.Views.Pages.Aux.GalleryPage;

namespace WelnoLin.Views.TabbedPages
{
    public partial class StatusPage
    {
        private async Task<bool> DownloadPDF()
        {
            try
            {
                PDFHelper pdfHelper = new PDFHelper(this);
                AllLabel label = await pdfHelper.SaveLabel();

                if (label != null)
                {
                    // Saving has already succeeded at this point, so the method still returns true
                    // even when no app can open the file; the user only gets the saved path in an
                    // error message.
                    if (!TryToOpenFirstDownloadedPDF(label.path))
                    {
                        await DisplayError(GetString(Resource.String.status_cannot_find_app_to_open,
                            label.path));
                    }
                    return true;
                }
                else
                {
                    await DisplayError(GetString(Resource.String.print_label_error));
                    return false;
                }
            }
            catch (Exception e)
            {
                // Any exception from saving or opening the label is reported with one generic
                // message and yields false.
                await DisplayError(GetString(Resource.String.status_error_downloading_pdf));
                return false;
            }
        }

        async Task<bool> ViewGalleryAsync()
        {
            PackagePhoto[] photos = OrderViewModel.PackagePhotos;
            // When the view model has no photo list, no dialog is shown and the method returns
            // false.
            if (photos != null)
            {
                ProgressDialog progress = null;
                try
                {
                    progress = ShowCancelableProgressDialog(GetString(Resource.String.status_loading_photos));

                    progress.Show();
                    LocalPhoto[] localPhotos = await DownloadHelper.DownloadAllPhotosAsync(photos);
                    // Photos whose download produced no image are dropped here, so the titling
                    // below counts only the photos that are kept.
                    localPhotos = localPhotos.Where(t => t.photo != null).ToArray();
                    if (localPhotos.Length == 0)
                    {
                        progress.Hide();
                        await DisplayError(GetString(Resource.String.status_no_ixvirix_photos));
                        return false;
                    }
                    for (int i = 0; i < localPhotos.Length; i++)
                    {
                        var localPhoto = localPhotos[i];
                        // The title comes from the index in the filtered array, not the original
                        // one; for example, if the second of three photos fails, the third photo
                        // gets the title for position 1.
                        localPhoto.title = Position.fromInt(i).description(CurrentLanguage);
                        localPhotos[i] = localPhoto;
                    }
                    progress.Hide();
                    await Navigation.PushAsync(new GalleryPage(localPhotos, this));

                    return true;
                }
                catch (GenericToUserError e)
                {
                    await DisplayError(e.Message);
                }
                catch (Exception e)
                {
                    await DisplayError(GetString(Resource.String.status_unexpected_error));
                }
                // This is reached only after a caught error, and progress is still null if
                // creating the dialog itself threw.
                progress?.Hide();
            }
            return false;
        }

        public void ResendSms()
        {
            // The 40 millisecond vibration gives tactile feedback before the SMS request is
            // posted.
            Vibration.Vibrate(40);
            PostMessage(Message.SMS, OrderViewModel, viewModel.MyCountry);
        }

        public void ContactMessenger()
        {
            Launcher.OpenAsync(new Uri("https://www.messenger.com/t/example.page"));
        }

        public void ContactWhatsapp()
        {
            Launcher.OpenAsync(new Uri("https://wa.me/message/PLACEHOLDER_ID"));
        }

        public async Task ContactCustomerService()
        {
            var customerServiceDetails = viewModel.MyCountry.customer_service[viewModel.Lang];

            // The two arrays are filled in the same order, so the option index the user picks is
            // also the index of that option's contact type.
            var options = new String[customerServiceDetails.Count()];
            var types = new ContactDataType[customerServiceDetails.Count()];

            int position = 0;
            foreach (var contact in customerServiceDetails)
            {
                options[position] = contact.data;
                types[position] = contact.Type;
                position += 1;
            }

            // The callback receives the chosen option index and looks up its contact type; any
            // exception from ContactClicked is shown as a generic error instead of escaping the
            // dialog.
            await AlertMultipleOptionsAsync(GetString(Resource.String.status_contact_support), options,
                async (index) =>
                {
                    try
                    {
                        ContactClicked(types[index]);
                    }
                    catch (Exception exception)
                    {
                        await DisplayError(GetString(Resource.String.status_unexpected_error));
                    }
                });
        }
    }
}
