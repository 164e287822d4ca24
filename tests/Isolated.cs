using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

/// <summary>
/// Runs a test's body inside the test process on fresh copies of the game and the stand-ins, so
/// that the game's statics start as in a new process. For tests whose own calls must reach a
/// stand-in (a paid purchase, a skipped ad) or set up a far-on save.
/// </summary>
public static class Isolated
{
    private class GameContext : AssemblyLoadContext
    {
        public GameContext() : base(isCollectible: true)
        {
        }

        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            if (name.Name == "TapTeamTroika" || name.Name == "UnityEngine" || name.Name == "Player" || name.Name == "Tests")
            {
                return LoadFromAssemblyPath(path);
            }
            return null;
        }
    }

    /// <summary>
    /// Calls the static method of this name on the type, in its own copy of the game.
    /// </summary>
    public static void Run(Type type, string method)
    {
        GameContext context = new GameContext();
        try
        {
            using (context.EnterContextualReflection())
            {
                Type copy = context.LoadFromAssemblyName(new AssemblyName("Tests")).GetType(type.FullName);
                copy.GetMethod(method, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
            }
        }
        catch (TargetInvocationException e)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
        finally
        {
            context.Unload();
        }
    }
}
