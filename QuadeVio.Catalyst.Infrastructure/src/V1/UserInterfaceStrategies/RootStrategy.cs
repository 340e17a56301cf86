/*
 * Holds the user passed in at construction so strategies built on it can reach the current user.
 */
using QuadeVio.Catalyst.Domain;

namespace QuadeVio.Catalyst.Infrastructure.V1.UserInterfaceStrategies
{
    public class RootStrategy
    {
        public RootStrategy(User currentUser)
        {
            CurrentUser = currentUser;
        }

        public User CurrentUser { get; set; }
    }
}
