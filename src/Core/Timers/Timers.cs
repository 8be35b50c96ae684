// The namespace Core.Timers is imported by RateUI, ShareUI and ShareManager; nothing comes from it.
namespace Core.Timers
{
}
