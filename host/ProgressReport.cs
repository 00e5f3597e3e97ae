using System.IO;
using System.Linq;
using Galaxy.Api;

namespace SpaceCraft.Host
{
    // The progression's lines of the report: groups unlocked by chips and events, received messages, launched story
    // events, and the achievements the game asked GOG for (no one is signed in, Steam is not running).
    public static class ProgressReport
    {
        public static void Write(TextWriter output)
        {
            if (UnlockedGroupsHandler.Instance != null)
            {
                output.WriteLine($"[Host] unlocked groups: {string.Join(", ", UnlockedGroupsHandler.Instance.GetUnlockedGroups().Select(group => group.id))}");
            }
            MessagesHandler messages = MessagesHandler.Instance;
            if (messages != null)
            {
                string received = string.Join(", ", Enumerable.Range(0, messages.GetReceivedMessageCount()).Select(messages.GetReceivedMessage)
                    .Select(message => message.GetMessageData().GetStringId() + (message.GetIsRead() ? " (read)" : "")));
                output.WriteLine($"[Host] messages: {received}");
            }
            StoryEventsHandler storyEvents = Managers.GetManager<StoryEventsHandler>();
            if (storyEvents != null && storyEvents.GetHasInitedStoryEvent())
            {
                output.WriteLine($"[Host] story events: {string.Join(", ", storyEvents.GetTriggeredStoryEvents().Select(storyEvent => storyEvent.id))}");
            }
            output.WriteLine($"[Host] achievements asked of GOG: {string.Join(", ", GalaxyInstance.Stats().AchievementsAsked)}");
        }
    }
}
