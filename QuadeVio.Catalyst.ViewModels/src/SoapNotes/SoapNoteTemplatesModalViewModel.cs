/*
 * Backs a modal that lets the user pick a SOAP note template before a note is created. The
 * constructor turns each template into an indexed item. Picking one stores its form and template
 * ids in static members of SoapNoteTemplateViewModel, runs the create callback and closes the
 * modal. Showing and hiding the modal also toggles the parent SoapNoteViewModel's buttons,
 * navigation, list and background.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using QuadeVio.Catalyst.RealmDomain;
using Serilog;
using Xamarin.Forms;

namespace QuadeVio.Catalyst.ViewModels.SoapNotes
{
    public class SoapNoteTemplatesModalViewModel : BaseViewModel
    {
        ObservableCollection<SoapNoteTemplateViewModel> templateItems;
        SoapNoteTemplateViewModel selectedTemplate;
        SoapNoteViewModel soapModel;
        Action createSoapNote = null;
        Action cancelModal = null;
        ICommand cancelModalCommand;

        /// <summary>
        /// The cancel command runs the supplied cancelModal action when one is given, and otherwise
        /// just hides the modal. With an empty templates list, TemplateItems stays null rather than
        /// empty.
        /// </summary>
        public SoapNoteTemplatesModalViewModel(List<SoapNoteTemplates> templates, Action createSoapNote, Action cancelModal, SoapNoteViewModel soapModel = null)
        {
            this.createSoapNote = createSoapNote;
            this.cancelModal = cancelModal;
            this.soapModel = soapModel;
            if (cancelModal != null)
                cancelModalCommand = new Command(cancelModal);
            if (cancelModal == null)
                cancelModalCommand = new Command(() => HideTemplateModal());
            if (templates.Count > 0)
            {
                templateItems = new ObservableCollection<SoapNoteTemplateViewModel>();
                LoadData(templates);
            }
        }

        /// <summary>
        /// Requires soapModel to be set, since it writes to it without a null check.
        /// </summary>
        public void ShowTemplateModal()
        {
            soapModel.CreateButtonVisible = false;
            soapModel.NavigationVisible = false;
            soapModel.NoteListVisible = false;
            soapModel.ParentStackColor = Color.White;
            ShowModal = true;
        }

        /// <summary>
        /// ShowModal is cleared first, so the modal closes even when no parent view model was
        /// given.
        /// </summary>
        public void HideTemplateModal()
        {
            ShowModal = false;
            if (soapModel == null)
                return;
            soapModel.CreateButtonVisible = true;
            soapModel.NavigationVisible = true;
            soapModel.NoteListVisible = true;
            soapModel.ParentStackColor = Color.FromHex("#f5f5f6");
        }

        public ObservableCollection<SoapNoteTemplateViewModel> TemplateItems
        {
            get
            {
                return templateItems;
            }

            set
            {
                templateItems = value;
                OnPropertyChanged("TemplateItems");
            }
        }

        public SoapNoteTemplateViewModel SelectedTemplate
        {
            get
            {
                return selectedTemplate;
            }

            set
            {
                // Selecting the current template again does nothing, so the create callback runs
                // only on a change.
                if (selectedTemplate == value)
                    return;

                selectedTemplate = value;
                if (selectedTemplate == null)
                {
                    OnPropertyChanged("SelectedTemplate");
                    return;
                }
                // The ids go into shared static members before the callback runs, so
                // createSoapNote can read the chosen template from there. They stay set for every
                // later reader until another selection replaces them.
                SoapNoteTemplateViewModel.SelectedFormId = selectedTemplate.FormId;
                SoapNoteTemplateViewModel.SelectedTemplateId = selectedTemplate.SoapNoteTemplateId;
                createSoapNote?.Invoke();
                HideTemplateModal();
                OnPropertyChanged("SelectedTemplate");
            }
        }

        /// <summary>
        /// Index follows list order starting at 0. A template whose ids fail Guid.Parse ends the
        /// loop, and the items added before it are kept.
        /// </summary>
        void LoadData(List<SoapNoteTemplates> templates)
        {
            try
            {
                var index = 0;
                foreach (var template in templates)
                {
                    var item = new SoapNoteTemplateViewModel(template.Name, Guid.Parse(template.FormId), Guid.Parse(template.SoapNoteTemplateId), index);
                    index += 1;
                    templateItems.Add(item);
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Error loading template items");
            }

            // Reassigning the same collection through the property raises the TemplateItems change
            // notification.
            TemplateItems = templateItems;
        }

        public ICommand CancelModalCommand
        {
            get => cancelModalCommand;
            set
            {
                if (cancelModalCommand == value)
                    return;

                cancelModalCommand = value;
                OnPropertyChanged("CancelModalCommand");
            }
        }

        private bool showModal;
        /// <summary>
        /// ShowModal drives the modal's visibility and raises PropertyChanged only when its value
        /// changes.
        /// </summary>
        public bool ShowModal
        {
            get
            {
                return showModal;
            }

            set
            {
                if (showModal == value)
                    return;

                showModal = value;
                OnPropertyChanged("ShowModal");
            }
        }




    }
}
