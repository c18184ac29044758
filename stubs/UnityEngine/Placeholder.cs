// Stand-in for the game engine's UnityEngine library: see README.md.
namespace UnityEngine { }
