/*
 * Names the three kinds of assessment, including custom forms.
 */
namespace QuadeVio.Catalyst.Enums
{
    public enum AssessmentKind
    {

        FunctionalAnalysis,

        Preference,

        CustomForms,

    }
}
