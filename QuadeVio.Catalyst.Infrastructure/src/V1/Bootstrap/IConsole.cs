/*
 * Contract for console-style text output, with and without a trailing line break.
 */
namespace QuadeVio.Catalyst.Infrastructure.V1.Bootstrap
{
    public interface IConsole
    {
        void WriteLine(string str);
        void Write(string text);
    }
}
