// Stand-in for JsonFx (JSON library): the game only names its namespaces, so they are empty here
// (one internal placeholder type each, as C# needs a type for a namespace to exist).
namespace JsonFx.Json { internal class Placeholder { } }
namespace JsonFx.Serialization { internal class Placeholder { } }
namespace JsonFx.Model { internal class Placeholder { } }
