/*
 * Hosts a SOAP note template chooser as a modal over the page's XAML content. The constructor
 * builds a note view model and a template-modal view model that wraps the templates, callbacks and
 * that note model. Each appearance restores the content, binds both view models and shows the
 * modal; each disappearance unbinds them and detaches the content.
 */
using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.ViewModels;
using QuadeVio.Catalyst.ViewModels.SoapNotes;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Xamarin.Essentials;

namespace QuadeVio.Catalyst.SoapNotes
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class IntermediateSoapNotePage : ContentPage
    {
        SoapNoteTemplatesModalViewModel modalViewModel;
        SoapNoteViewModel model;
        View pageContent;
        public IntermediateSoapNotePage(List<SoapNoteTemplates> templates, Action create, Action ExitSoapNote)
        {
            InitializeComponent();
            // Keep the XAML-built content so OnAppearing can restore it after OnDisappearing sets
            // Content to null.
            pageContent = this.Content;
            model = new SoapNoteViewModel(null, ExitSoapNote);
            modalViewModel = new SoapNoteTemplatesModalViewModel(templates, create, ExitSoapNote, model);
            if (Device.Idiom == TargetIdiom.Tablet)
            {
                // Width is display pixels divided by density, scaled by 0.75: 1536 px at density 2
                // gives 768 × 0.75 = 576 wide, 400 high.
                AbsoluteLayout.SetLayoutBounds(TemplateModal, new Rectangle(0.5, 0.2, DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density * 0.75, 400));
                if (Device.RuntimePlatform == Device.iOS)
                {
                    // iOS tablets replace the width factor with 0.49.
                    AbsoluteLayout.SetLayoutBounds(TemplateModal, new Rectangle(0.5, 0.2, DeviceDisplay.MainDisplayInfo.Width / DeviceDisplay.MainDisplayInfo.Density * 0.49, 400));
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.Content = pageContent;
            this.BindingContext = model;
            TemplateModal.BindingContext = modalViewModel;
            // Called last, so the modal's binding context is already set when it is shown.
            modalViewModel.ShowTemplateModal();

        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Bindings and content are dropped on every disappearance and rebuilt from the stored
            // fields in OnAppearing.
            TemplateModal.BindingContext = null;
            this.BindingContext = null;
            this.Content = null;


        }

    }
}
