// Stand-in for the JsonFx library's namespace (JsonFx.Json): src only names it in a using
// directive and uses none of its types.
namespace JsonFx.Json
{
}
