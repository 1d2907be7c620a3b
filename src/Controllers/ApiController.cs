/*
 * Gives lazy, process-wide access to one shared Session, which is created on first read.
 */
namespace PrincessStudioDefinition.Controllers
{
    public class ApiController
    {
        private static Session _session;
        public static Session Session => _session ??= new Session();

        public static void StaticInitialize()
        {
        }
    }
}
