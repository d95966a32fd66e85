/*
 * Generic event delegate whose handlers return a bool to the raiser.
 */
namespace Models.Interface
{
    public delegate bool BoolEventHandler<T>(object sender, T e);
}
