// Stand-in for namespaces of outside libraries that the game's files name only in using lines.
// An empty "namespace X { }" does not carry over to another assembly, so `using X;` in the game
// would not find it; one internal empty class per namespace is the least that makes each exist.
namespace PathologicalGames { internal static class NamespaceMarker { } }
namespace Scaffolding.Analytics { internal static class NamespaceMarker { } }
namespace Scaffolding.Animations { internal static class NamespaceMarker { } }
namespace Scaffolding.Visuals { internal static class NamespaceMarker { } }
namespace Brararia.Platform { internal static class NamespaceMarker { } }
namespace Brararia.Analytics { internal static class NamespaceMarker { } }
namespace Brararia.Achievements { internal static class NamespaceMarker { } }
