/*
 * Turns the game's PlayerController.CanMove and Move into pipelines that any mod can add steps to.
 * Decide wraps a mod's verdict in a Before step that stores the verdict and cancels the steps
 * after it, so the lowest-priority step with an opinion wins. MovementRules.Before lets steps
 * rewrite the speed through a MovementContext. Both install the same pair of game hooks, once, and
 * the hooks run these pipelines before the game's own code.
 */
using System;
using System.Collections.Generic;

namespace LycansMods.Shared
{
    public static class CanMoveRules
    {
        public const string Method = "PlayerController.CanMove";

        const string DecisionKey = "decision";

        /// <summary>
        /// Indexed by the decision's int value, so Decide stores the same boxed object every time
        /// and Run can cast it back.
        /// </summary>
        static readonly object[] Boxed = { 0, 1, 2 };

        public static void Decide(int priority, string owner, Func<PlayerController, CanMoveDecision> step)
        {
            EnsureInstalled();
            HookPipeline.Register(Method, priority, owner, HookPhase.Before, data =>
            {
                CanMoveDecision decision = step((PlayerController)data["player"]);
                if (decision == CanMoveDecision.NoOpinion) return;
                data[DecisionKey] = Boxed[(int)decision];
                data["cancel"] = HookPipeline.True;
            });
        }

        public static CanMoveDecision Run(PlayerController player)
        {
            // Starts at decision 0, which is what Run returns when no step decides.
            var data = new Dictionary<string, object> { ["player"] = player, [DecisionKey] = Boxed[0], ["cancel"] = HookPipeline.False };
            HookPipeline.RunBefore(Method, data);
            return (CanMoveDecision)(int)data[DecisionKey];
        }

        // The game is hooked once for all mods' copies, so that no step runs twice.
        internal static void EnsureInstalled()
        {
            if (!SharedState.FirstTime("lycans.mods.movement.installed")) return;
            On.PlayerController.CanMove += (orig, self) =>
            {
                CanMoveDecision decision = Run(self);
                // With no opinion, the game's own check runs; otherwise Allow gives true and any
                // other decision gives false.
                return decision == CanMoveDecision.NoOpinion ? orig(self) : decision == CanMoveDecision.Allow;
            };
            // The speed passes through the MovementRules steps before the game's own Move receives
            // it.
            On.PlayerController.Move += (orig, self, speed) => orig(self, MovementRules.Run(self, speed));
        }
    }

    public sealed class MovementContext
    {
        private readonly IDictionary<string, object> _data;

        internal MovementContext(IDictionary<string, object> data) { _data = data; }

        public PlayerController Player => (PlayerController)_data["player"];

        public float Speed
        {
            get => (float)_data["speed"];
            // A step later in priority order sees the speed that an earlier step set.
            set => _data["speed"] = value;
        }
    }

    public static class MovementRules
    {
        public const string Method = "PlayerController.Move";

        public static void Before(int priority, string owner, Action<MovementContext> step)
        {
            CanMoveRules.EnsureInstalled();
            HookPipeline.Register(Method, priority, owner, HookPhase.Before, data => step(new MovementContext(data)));
        }

        public static float Run(PlayerController player, float speed)
        {
            var data = new Dictionary<string, object> { ["player"] = player, ["speed"] = speed, ["cancel"] = HookPipeline.False };
            HookPipeline.RunBefore(Method, data);
            return (float)data["speed"];
        }
    }
}
