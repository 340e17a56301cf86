/*
 * Lets infrastructure code drive the UI without referencing it, through alerts, screen navigation,
 * a short sound, temp file cleanup, and build and last-login information. Navigation methods take
 * ids as Guids or strings, and their optional string ids and flags default to null or false.
 */
using System;

namespace QuadeVio.Catalyst.Infrastructure.Services
{
    public interface IMainPage
    {
        void DisplayNoInternetAlert();

        void DisplayAccountLockedAlert();

        void DisplayUpgradeAlert();

        /// <summary>
        /// The pin and userId are passed as strings, and skipToStudentList defaults to false, as it
        /// does in NavigateToUserSelectionScreen.
        /// </summary>
        void NavigateToPinScreen(string firstName, string lastName, string location, string pin, string userId, bool skipToStudentList = false);

        void NavigateToUserSelectionScreen(bool skipToStudentList = false);

        void NavigateToSoapNotesScreen();

        void ReturnToLoginPage(bool isAddingUser = false);

        void DeleteTempFiles();
        void NavigateToBackDoorScreen();
        void NavigateToTargetScreen();
        string GetBuildNumber();
        Version GetBuildVersion();

        void ErrorRemovingUserAlert();

        void DisplayAlert(string title, string message);

        void NavigateToManageStudents(Guid orgId, Guid userId);

        /// <summary>
        /// The studentCaseId and sessionGroupId arguments are optional and default to null.
        /// </summary>
        void NavigateToListStudents(Guid orgId, Guid userId, string studentCaseId = null, string sessionGroupId = null);

        void NavigateToStudentDetail(Guid orgId, Guid userID, string studentCaseId, string sessionGroupId = null);

        void NavigateToSessionSettings(Guid orgId, Guid studentCaseId, Guid therapistId, string sessionGroupId, Enums.SessionKind sessionKind);

        void NavigateToSelectProgram(Guid orgId, Guid userId, string sessionGroupID, Enums.SessionKind kind);

        void PlayShortSound();
        bool FirstLoginToday();

        string LastLogin();
    }
}
