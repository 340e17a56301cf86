/*
 * Lists the current student's assessments in three groups that are always expanded: functional
 * analyses, preference assessments and forms. The constructor resolves services from the
 * container, reads the organization id from the auth token and fills one flat AssessmentList
 * through LoadData. Group counts and child cells filter that list by kind on each call, and the
 * AssessmentKind array maps a group position to its kind. Group order therefore holds only while
 * that array, TitleForHeader and GetChildrenCount agree.
 */
using System;
using Autofac;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.IoC;
using QuadeVio.Catalyst.ViewModels;

namespace QuadeVio.Catalyst.Mobile.Droid.Adapters
{
    public class AssessmentListAdapter : BaseExpandableListAdapter
    {
        public List<AssessmentSummary> AssessmentList { get; set; }

        private readonly Domain.Student student;
        /// <summary>
        /// Set to 3 in the constructor, one group per entry of the AssessmentKind array.
        /// </summary>
        private readonly int totalGroupCount;
        IFormSecurityService formSecurityService;
        Guid organizationId;
        Domain.User user;

        public override int GroupCount
        {
            get
            {
                return this.totalGroupCount;
            }
        }

        public override bool HasStableIds
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Maps a group position to an assessment kind; indexes 0, 1 and 2 must stay in the same
        /// order that TitleForHeader and GetChildrenCount use.
        /// </summary>
        public AssessmentKind[] AssessmentKind = { Enums.AssessmentKind.FunctionalAnalysis, Enums.AssessmentKind.StudentPreference, Enums.AssessmentKind.Form };

        private Activity activity;

        public AssessmentListAdapter() { }

        public AssessmentListAdapter(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) : base(handle, transfer) { }

        public AssessmentListAdapter(Activity context) : base()
        {
            this.activity = context;
            student = TeachingService.Instance.Student;
            user = TeachingService.Instance.User;
            var container = DependencySingleton.Instance.Container;
            var authTokenService = container.Resolve<IAuthTokenService>();
            formSecurityService = container.Resolve<IFormSecurityService>();
            // Result blocks the constructor until the token task completes; the organization id
            // read from the token is later passed to GetAccessibleForms.
            var authToken = authTokenService.GetToken().Result;
            organizationId = authTokenService.GetOrganizationId(authToken).GetValueOrDefault();

            this.totalGroupCount = 3;
            this.LoadData();
        }

        /// <summary>
        /// Header text for a group position. Positions outside 0-2 get an empty string, although
        /// GroupCount only produces 0-2.
        /// </summary>
        public string TitleForHeader(int section)
        {
            switch (section)
            {
                case 0:
                    return "Functional Analysis";
                case 1:
                    return "Preference";
                case 2:
                    return "Forms";
            }

            return string.Empty;
        }

        /// <summary>
        /// Builds the flat list in kind order: first the functional analyses of the student's case,
        /// then the preference assessments with items, then the forms this user may access. If no
        /// form security service was resolved, the forms group stays empty.
        /// </summary>
        private void LoadData()
        {
            this.AssessmentList = new List<AssessmentSummary>();
            var studentCaseId = student.StudentCaseId;
            var FAAvailable = AppSingleton.Repository.GetFunctionalAnalysis(studentCaseId);
            this.AssessmentList.AddRange(FAAvailable.Select(sel => new AssessmentSummary { Id = sel.FunctionalAnalysisId, Kind = Enums.AssessmentKind.FunctionalAnalysis, Name = sel.Name }));

            // Preferences with an ItemCount of 0 are left out, so they never appear as rows.
            var availablePreference = AppSingleton.Repository.GetPreferences(studentCaseId).Where(x => x.ItemCount > 0);
            this.AssessmentList.AddRange(availablePreference.Select(sel => new AssessmentSummary { Id = sel.PreferenceId, Kind = Enums.AssessmentKind.StudentPreference, Name = sel.Name, PreferenceKind = (Enums.PreferenceKind)sel.Kind }));

            if (formSecurityService == null)
            {
                return;
            }
            var accesibleForm = formSecurityService.GetAccessibleForms(user, organizationId);
            this.AssessmentList.AddRange(accesibleForm.Select(sel => new AssessmentSummary { Id = sel.FormId, Kind = Enums.AssessmentKind.Form, Name = sel.Name }));

        }
        public override long GetChildId(int groupPosition, int childPosition)
        {
            return childPosition;
        }

        /// <summary>
        /// Counts items of each kind over the whole list on every call; positions past 2 have no
        /// children.
        /// </summary>
        public override int GetChildrenCount(int groupPosition)
        {
            switch (groupPosition)
            {
                case 0:
                    return this.AssessmentList.Count(x => x.Kind == Enums.AssessmentKind.FunctionalAnalysis);
                case 1:
                    return this.AssessmentList.Count(x => x.Kind == Enums.AssessmentKind.StudentPreference);
                case 2:
                    return this.AssessmentList.Count(x => x.Kind == Enums.AssessmentKind.Form);
                default:
                    return 0;
            }
        }

        public override View GetChildView(int groupPosition, int childPosition, bool isLastChild, View convertView, ViewGroup parent)
        {
            var view = convertView ?? this.activity.LayoutInflater.Inflate(Resource.Layout.assessment_cell, parent, false);
            // The child position counts only items of the group's kind, in list order. For
            // example, group 1 child 2 is the third StudentPreference entry, reached after
            // skipping all functional analyses and the two earlier preferences.
            var assessment = this.AssessmentList.Where(x => x.Kind == this.AssessmentKind[groupPosition]).ElementAt(childPosition);
            var text1 = view.FindViewById<TextView>(Resource.Id.text_name);
            text1.Text = assessment.Name;
            return view;
        }

        public override View GetGroupView(int groupPosition, bool isExpanded, View convertView, ViewGroup parent)
        {
            var view = convertView ?? this.activity.LayoutInflater.Inflate(Resource.Layout.groupheader, parent, false);

            var listView = (ExpandableListView)parent;
            // Expanding on every header draw keeps all three groups open.
            listView.ExpandGroup(groupPosition);

            var text = view.FindViewById<TextView>(Resource.Id.Text);
            text.Text = this.TitleForHeader(groupPosition);

            return view;
        }

        public override Java.Lang.Object GetChild(int groupPosition, int childPosition)
        {
            throw new NotImplementedException();
        }

        public override Java.Lang.Object GetGroup(int groupPosition)
        {
            throw new NotImplementedException();
        }

        public override long GetGroupId(int groupPosition)
        {
            return groupPosition;
        }

        public override bool IsChildSelectable(int groupPosition, int childPosition)
        {
            return true;
        }

        /// <summary>
        /// Drops the activity reference so the adapter stops holding on to the activity.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.activity = null;
            }

            base.Dispose(disposing);
        }
    }
}
