/*
 * A logging contract with one method for each severity, each accepting any object.
 */
namespace PrincessStudioDefinition
{
    public interface ILog
    {
        void Debug(object data);

        void Error(object data);

        void Fatal(object data);

        void Info(object data);

        void Message(object data);

        void Warning(object data);
    }

}
