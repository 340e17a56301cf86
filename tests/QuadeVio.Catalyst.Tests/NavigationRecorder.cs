/*
 * Records every navigation, alert, toast and cookie request as one text line so tests can assert
 * on what the app asked for. Note writes under a lock on the list, and Calls returns a copy taken
 * under the same lock, so readers never see the list change mid-enumeration. WaitFor polls those
 * copies until a line with the wanted prefix appears or the time runs out. Members that must
 * return a value give fixed answers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using QuadeVio.Catalyst.Enums;
using QuadeVio.Catalyst.Infrastructure.Services;
using QuadeVio.Catalyst.Infrastructure.Services.Interfaces;

namespace QuadeVio.Catalyst.Tests
{
    /// <summary>
    /// Stands where the Android app's MainPageImplementor, CookieService and ToastMessage stand: it notes each
    /// navigation, alert and toast asked of it, one line each ("NavigateToPinScreen Tess Ward ..."),
    /// instead of showing a screen.
    /// </summary>
    public sealed class NavigationRecorder : IMainPage, IToastMessage, ICookieService
    {
        /// <summary>
        /// Guarded by a lock because view models may call in from background tasks while a test
        /// reads.
        /// </summary>
        readonly List<string> calls = new List<string>();

        /// <summary>
        /// Returns a copy, so callers can enumerate it while further calls are still being noted.
        /// </summary>
        public IReadOnlyList<string> Calls { get { lock (calls) return calls.ToList(); } }

        /// <summary>
        /// Parts are joined with spaces and nulls are written as "null"; e.g.
        /// NavigateToUserSelectionScreen(false) is noted as "NavigateToUserSelectionScreen False".
        /// </summary>
        void Note(params object[] parts) { lock (calls) calls.Add(string.Join(" ", parts.Select(x => x?.ToString() ?? "null"))); }

        /// <summary>Waits (up to 10 s) for a call starting with <paramref name="prefix"/>, as some view models navigate after a delay or a background task.</summary>
        public string WaitFor(string prefix, int milliseconds = 10000)
        {
            // The do-while checks at least once, so even a zero timeout looks at the calls already
            // noted; on timeout the method returns null rather than throwing.
            var until = DateTime.UtcNow.AddMilliseconds(milliseconds);
            do
            {
                // Ordinal prefix match; with several matches, the earliest noted call wins.
                var hit = Calls.FirstOrDefault(x => x.StartsWith(prefix, StringComparison.Ordinal));
                if (hit != null) return hit;
                // Polls every 20 ms, so a 10 s wait is about 500 checks.
                Thread.Sleep(20);
            } while (DateTime.UtcNow < until);
            return null;
        }

        public void DisplayNoInternetAlert() => Note(nameof(DisplayNoInternetAlert));
        public void DisplayAccountLockedAlert() => Note(nameof(DisplayAccountLockedAlert));
        public void DisplayUpgradeAlert() => Note(nameof(DisplayUpgradeAlert));
        public void NavigateToPinScreen(string firstName, string lastName, string location, string pin, string userId, bool skipToStudentList = false) =>
            Note(nameof(NavigateToPinScreen), firstName, lastName, location, pin, userId, skipToStudentList);
        public void NavigateToUserSelectionScreen(bool skipToStudentList = false) => Note(nameof(NavigateToUserSelectionScreen), skipToStudentList);
        public void NavigateToSoapNotesScreen() => Note(nameof(NavigateToSoapNotesScreen));
        public void ReturnToLoginPage(bool isAddingUser = false) => Note(nameof(ReturnToLoginPage), isAddingUser);
        public void DeleteTempFiles() => Note(nameof(DeleteTempFiles));
        public void NavigateToBackDoorScreen() => Note(nameof(NavigateToBackDoorScreen));
        public void NavigateToTargetScreen() => Note(nameof(NavigateToTargetScreen));
        /// <summary>
        /// A fixed build string and version, so any code that compares versions always sees 1.0.0.
        /// </summary>
        public string GetBuildNumber() => "1.0.0 (1)";
        public Version GetBuildVersion() => new Version(1, 0, 0);
        public void ErrorRemovingUserAlert() => Note(nameof(ErrorRemovingUserAlert));
        /// <summary>
        /// The "|" separates title from message, e.g. "DisplayAlert Error | Not saved".
        /// </summary>
        public void DisplayAlert(string title, string message) => Note(nameof(DisplayAlert), title, "|", message);
        public void NavigateToManageStudents(Guid orgId, Guid userId) => Note(nameof(NavigateToManageStudents), orgId, userId);
        public void NavigateToListStudents(Guid orgId, Guid userId, string studentCaseId = null, string sessionGroupId = null) =>
            Note(nameof(NavigateToListStudents), orgId, userId, studentCaseId, sessionGroupId);
        public void NavigateToStudentDetail(Guid orgId, Guid userID, string studentCaseId, string sessionGroupId = null) =>
            Note(nameof(NavigateToStudentDetail), orgId, userID, studentCaseId, sessionGroupId);
        public void NavigateToSessionSettings(Guid orgId, Guid studentCaseId, Guid therapistId, string sessionGroupId, SessionKind sessionKind) =>
            Note(nameof(NavigateToSessionSettings), orgId, studentCaseId, therapistId, sessionGroupId, sessionKind);
        public void NavigateToSelectProgram(Guid orgId, Guid userId, string sessionGroupID, SessionKind kind) =>
            Note(nameof(NavigateToSelectProgram), orgId, userId, sessionGroupID, kind);
        /// <summary>
        /// No sound is played and nothing is noted for it.
        /// </summary>
        public void PlayShortSound() { }
        /// <summary>
        /// Never reports a first login of the day, so code that depends on that flag does not run
        /// here.
        /// </summary>
        public bool FirstLoginToday() => false;
        public string LastLogin() => string.Empty;

        public void LongToast(string message) => Note("Toast", message);
        /// <summary>
        /// Long and short toasts are noted alike, as "Toast &lt;message&gt;", so tests cannot tell
        /// them apart.
        /// </summary>
        public void ShortToast(string message) => Note("Toast", message);
        public void ClearCookies() => Note(nameof(ClearCookies));
    }
}
