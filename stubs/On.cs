// Stand-in for MonoMod HookGen's On.* hooks: a hook wraps the game's method, and its orig calls the hooks
// added before it, then the game's own code.
using System;

namespace On
{
    public static class GameManager
    {
        public delegate void orig_Spawned(global::GameManager self);
        public delegate void hook_Spawned(orig_Spawned orig, global::GameManager self);

        internal static orig_Spawned RunSpawned = self => self.OwnSpawned();

        public static event hook_Spawned Spawned
        {
            add { var orig = RunSpawned; RunSpawned = self => value(orig, self); }
            // Removing a hook throws in this stub, unlike HookGen, where -= detaches it.
            remove => throw new NotSupportedException();
        }
    }

    public static class PlayerController
    {
        public delegate bool orig_CanMove(global::PlayerController self);
        public delegate bool hook_CanMove(orig_CanMove orig, global::PlayerController self);
        public delegate void orig_Move(global::PlayerController self, float speed);
        public delegate void hook_Move(orig_Move orig, global::PlayerController self, float speed);

        internal static orig_CanMove RunCanMove = self => self.OwnCanMove();
        internal static orig_Move RunMove = (self, speed) => self.OwnMove(speed);

        public static event hook_CanMove CanMove
        {
            add { var orig = RunCanMove; RunCanMove = self => value(orig, self); }
            remove => throw new NotSupportedException();
        }

        public static event hook_Move Move
        {
            add { var orig = RunMove; RunMove = (self, speed) => value(orig, self, speed); }
            remove => throw new NotSupportedException();
        }
    }
}
