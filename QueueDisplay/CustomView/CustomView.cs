namespace QueueDisplay.CustomView
{
}
