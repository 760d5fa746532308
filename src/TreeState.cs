/// <summary>
/// The state of one tree cell: no tree, a living tree, a burning tree, a tree wetted by water, or a
/// tree burnt down.
/// </summary>
public enum TreeState
{
    notExisting,
    existing,
    burning,
    wet,
    dead
}
