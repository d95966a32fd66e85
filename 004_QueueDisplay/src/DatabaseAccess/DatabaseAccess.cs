namespace QueueDisplay.DatabaseAccess
{
}
