/*
 * Lists the current student's documents one folder level at a time and lets the user open folders,
 * go back up and open files. OnCreateView uses the inflated root as the ListView. OnViewCreated
 * loads the documents whose parent is parentId and binds the adapter. An item click pushes the
 * folder onto a stack and reloads, and LoadParentFolder pops the stack and reloads the level
 * above. The host supplies the title, file-open and back-button callbacks through SetCallBack.
 * These are called without null checks, so SetCallBack must run before the first click or parent
 * navigation.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Android.OS;
using Android.Views;
using Android.Widget;
using Autofac;
using QuadeVio.Catalyst.Extensions;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Repositories;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Utilities;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.Mobile.Droid.Adapters;
using QuadeVio.Catalyst.Mobile.Droid.Model;
using QuadeVio.Catalyst.RealmDomain;
using Java.Lang;
using Android.App;

namespace QuadeVio.Catalyst.Mobile.Droid.Fragments.Documents
{
    public class DocumentListFragment : BaseFragment
    {
        private const string PageNameAnalytics = "DocumentListFragment";
        /// <summary>
        /// Folder most recently loaded by LoadFolder. It is null at the starting level and after
        /// LoadParentFolder.
        /// </summary>
        private Guid? currentDocumentId;

        private IDocumentDownloadService documentService;
        
        /// <summary>
        /// Starting folder level. Its children are shown first, and LoadParentFolder returns here
        /// when the stack empties.
        /// </summary>
        protected Guid? parentId;
        private ListView documentList;
        private DocumentAdapter documentAdapter;
        public bool InsideFolder { get; set; }

        /// <summary>
        /// Folders opened by clicking, with the innermost on top. An empty stack means the starting
        /// level.
        /// </summary>
        private Stack<FolderPathItem> folderPath = new Stack<FolderPathItem>();
        /// <summary>
        /// Backing list for the current level. DocumentListClick indexes into it by row position,
        /// so it must match the adapter's order.
        /// </summary>
        private IList<Document> documents;
        private Action<string, bool> SetTitle;
        private Action<Document> LoadFile;
        private Action<bool> ShowBackButton;
        private Guid studentCaseId;
        private string title = "";

        private UnitOfWork unitOfWork = new UnitOfWork();

        /// <summary>
        /// The download service is resolved from the app container here. The JNI-handle constructor
        /// does not resolve it.
        /// </summary>
        public DocumentListFragment()
        {
            var container = DependencySingleton.Instance.Container;
            documentService = container.Resolve<IDocumentDownloadService>();
        }
        
        public DocumentListFragment(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer)
        {
        }
        
        public static DocumentListFragment NewInstance()
        {
            var frag = new DocumentListFragment();
            return frag;
        }

        public void SetCallBack(Action<string, bool> setTitle, Action<Document> loadFile, Action<bool> showBackButton)
        {
            SetTitle = setTitle;
            LoadFile = loadFile;
            ShowBackButton = showBackButton;
        }

        public bool ParentFolderAvailable
        {
            get { return folderPath.Count > 0; }
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            currentDocumentId = null;

            var student = TeachingService.Instance.Student;
            studentCaseId = student.StudentCaseId;
            documents = unitOfWork.DocumentRepository.GetDocuments(studentCaseId).Where(x => x.ParentIdGuid == parentId).ToList();
            
            var canConnect = ConnectionChecker.CanConnectToUrl("https://www.google.com");
            if (!canConnect) {
                documentAdapter = new DocumentAdapter(this.Activity, documents);
                documentList.Adapter = documentAdapter;
                return;
            }

            documentAdapter = new DocumentAdapter(this.Activity, documents);
            documentList.Adapter = documentAdapter;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.document_list_fragment, container, false);

            // The layout's root view is the ListView itself, so the cast depends on the layout
            // keeping that shape.
            documentList = (ListView) view;

            return view;
        }

        /// <summary>
        /// Example: with stack [A, B] and B on top, B is popped and A's children are shown. With
        /// only [A], popping empties the stack and parentId's children are shown. The popped item's
        /// name is then passed to SetTitle.
        /// </summary>
        public void LoadParentFolder()
        {
            analyticsService.TrackAction(PageNameAnalytics, "LoadParentFolder");

            if (ParentFolderAvailable)
            {
                var doc = folderPath.Pop();
                var parentFolderId = folderPath.Count > 0 ? folderPath.Peek().DocumentId : parentId;
                documents = unitOfWork.DocumentRepository.GetDocuments(studentCaseId);
                documents = documents.Where(x => x.ParentIdGuid == parentFolderId).ToList();
                // Clearing and refilling the adapter keeps it in step with the reassigned
                // documents list used for click positions.
                documentAdapter.Clear();
                documentAdapter.AddAll(new Collection<Document>(documents));
                currentDocumentId = null;
                documentAdapter.NotifyDataSetChanged();
                SetTitle(doc.ItemName, true);
            }
        }

        /// <summary>
        /// A null id loads every document for the student with no parent filter. Any other id uses
        /// the repository overload that takes the folder.
        /// </summary>
        public void LoadFolder(Guid? doc)
        {
            analyticsService.TrackAction(PageNameAnalytics, "LoadFolder");

            if (doc == null)
            {
                documents = unitOfWork.DocumentRepository.GetDocuments(studentCaseId);
            }
            else
            {
                documents = unitOfWork.DocumentRepository.GetDocuments(studentCaseId, doc);
            }

            documentAdapter.Clear();
            documentAdapter.AddAll(new Collection<Document>(documents));
            currentDocumentId = doc;
            documentAdapter.NotifyDataSetChanged();
        }

        private void DocumentListClick(object sender, AdapterView.ItemClickEventArgs eventArgs)
        {
            // The row position maps straight into documents. This relies on the adapter showing
            // that list in the same order.
            var doc = documents[eventArgs.Position];
            var showBackButton = true;
            if (doc.IsFolder)
            {
                var folderPathItem = new FolderPathItem { DocumentId = doc.DocumentIdGuid, ItemName = doc.Name };
                // Pushing before LoadFolder makes ParentFolderAvailable true while the folder's
                // contents are shown.
                folderPath.Push(folderPathItem);
                LoadFolder(doc.DocumentIdGuid);
                ShowBackButton(showBackButton);
                InsideFolder = true;
            }
            else
            {
                LoadFile(doc);
                ShowBackButton(true);
            }

            title = doc.Name;
            SetTitle(doc.Name, doc.IsFolder);
        }

        public override void OnResume()
        {
            base.OnResume();
            // Subscribed here and removed in OnPause, so each resume adds exactly one handler.
            documentList.ItemClick += DocumentListClick;
        }

        public override void OnPause()
        {
            base.OnPause();
            if (documentList != null)
            {
                documentList.ItemClick -= DocumentListClick;
            }
        }

        /// <summary>
        /// Disposes and nulls the adapter and list view before base teardown. Dispose is called
        /// last.
        /// </summary>
        public override void OnDestroy()
        {
            analyticsService.TrackAction(PageNameAnalytics, "DocumentListClick");
            documentAdapter.NullSafeDispose();    
            documentList.NullSafeDispose();
            documentList = null;
            documentAdapter = null;
            base.OnDestroy();
            Dispose();
        }
    }
}
