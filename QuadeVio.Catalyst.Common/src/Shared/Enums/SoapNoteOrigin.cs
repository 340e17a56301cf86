/*
 * Says how a SOAP note was reached: normal flow, exit or logout. None, ViaLogout and ViaStudents
 * are other names; the later origins follow from 3.
 */
namespace QuadeVio.Catalyst.Shared.Enums
{
    public enum SoapNoteOrigin
    {
        Normal,

        Exit,

        Logout,

        // The in-session menus set None when they open SOAP notes the normal way.
        None = Normal,

        // The tablet activity logs out on ViaLogout where the phone activity does on Logout.
        ViaLogout = Logout,

        StudentInfo = 3,

        // The tablet activity returns to the student on ViaStudents where the phone activity
        // does on StudentInfo.
        ViaStudents = StudentInfo,

        Summary = 4,

        // The student list's view model asks for a note before leaving a student, or on lock; the activities
        // return to the student list (StudentInfo) or log out (Logout) afterwards.
        StudentList = StudentInfo,

        Lock = Logout,

        Calendar = 7
    }
}
