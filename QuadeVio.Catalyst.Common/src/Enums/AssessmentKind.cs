/*
 * Names the three kinds of assessment, including custom forms. StudentPreference and Form are
 * other names for Preference and CustomForms.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum AssessmentKind
    {

        FunctionalAnalysis,

        Preference,

        CustomForms,

        // AssessmentListAdapter titles group 1 "Preference" and group 2 "Forms".
        StudentPreference = Preference,

        Form = CustomForms,

    }
}
