// Stand-in for the shell's (CommonUIFramework) event topic names, the base of the module's EventTopicNames.
namespace MELRILIX.CommonUIFramework.Infrastructure.Interface.Constants
{
    public class EventTopicNames
    {
    }
}
