// The namespace Data.Enums is imported by RateUI, ShareUI and ShareManager; nothing comes from it.
namespace Data.Enums
{
}
