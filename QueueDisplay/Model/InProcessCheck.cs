/*
 * Marks a check as in process; it adds no members to CheckBase.
 */
namespace QueueDisplay.Model
{
    public class InProcessCheck : CheckBase
    {
    }
}
