// The given share files import Core.Timers; the declaration alone makes the namespace exist.
namespace Core.Timers
{
}
