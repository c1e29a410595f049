/*
 * Keeps, for each hooked method name, one ordered list of steps from every mod, and runs those
 * steps over a shared dictionary of named values. Register files a step by priority and phase.
 * RunBefore and RunAfter walk the list in that order and skip steps of the other phase. The lists
 * live in SharedState, so every mod's copy of this class reads and extends the same steps.
 */
using System;
using System.Collections.Generic;

namespace LycansMods.Shared
{
    public static class HookPipeline
    {
        /// <summary>
        /// Boxed once, so Box and the callers that store a flag reuse these two objects instead of
        /// boxing again.
        /// </summary>
        public static readonly object True = true;
        public static readonly object False = false;

        public static object Box(bool value) => value ? True : False;

        /// <summary>
        /// Throws if the dictionary has no "cancel" entry or the entry is not a bool, so every
        /// dictionary given to RunBefore must carry one.
        /// </summary>
        public static bool IsCancelled(IDictionary<string, object> data) => (bool)data["cancel"];

        public static void Register(string method, int priority, string owner, HookPhase phase, Action<IDictionary<string, object>> step)
        {
            var steps = Steps(method);
            // Inserted before the first higher priority, so equal priorities keep their registration order.
            int index = steps.FindIndex(s => s.Priority > priority);
            steps.Insert(index < 0 ? steps.Count : index, (priority, (int)phase, owner, step));
        }

        // The first Before step that cancels has decided: the steps after it don't run.
        public static void RunBefore(string method, IDictionary<string, object> data) => Run(method, HookPhase.Before, data);

        public static void RunAfter(string method, IDictionary<string, object> data) => Run(method, HookPhase.After, data);

        static void Run(string method, HookPhase phase, IDictionary<string, object> data)
        {
            // Copied before the loop, so a step that registers another step during the run does
            // not change the list being walked.
            foreach (var s in Steps(method).ToArray())
            {
                if (s.Phase != (int)phase) continue;
                // A throwing step is only logged, and the steps after it still run.
                try { s.Step(data); }
                catch (Exception e) { Log.Warning("[HookPipeline] " + s.Owner + " a échoué dans " + method + " : " + e.Message); }
                if (phase == HookPhase.Before && IsCancelled(data)) return;
            }
        }

        static List<(int Priority, int Phase, string Owner, Action<IDictionary<string, object>> Step)> Steps(string method) =>
            SharedState.Get<List<(int Priority, int Phase, string Owner, Action<IDictionary<string, object>> Step)>>("lycans.mods.hooks." + method);
    }
}
