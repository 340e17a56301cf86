/*
 * For the pages whose layout is built in code rather than loaded from XAML: registers the page under
 * "root" in its name scope, as x:Name="root" on the XAML root would, so the code-built item templates
 * that look "root" up (to bind to the page's view model) find it. Returns the page as the template's
 * parent chain.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace QuadeVio.Catalyst
{
    static class HandWrittenLayout
    {
        internal static object[] RegisterRoot(Element page)
        {
            var scope = NameScope.GetNameScope(page);
            if (scope == null)
            {
                scope = new NameScope();
                NameScope.SetNameScope(page, scope);
            }
            if (scope.FindByName("root") == null)
                scope.RegisterName("root", page);
            return new object[] { page };
        }
    }
}
