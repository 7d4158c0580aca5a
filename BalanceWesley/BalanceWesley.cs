/*
 * Rebalances scrap on moons that carry the Wesleys Moons content tag, once LethalLevelLoader has
 * filled its content lists. A postfix on PopulateContentDictionaries rebuilds two shared sets, one
 * of tagged levels and one of tape items, and also changes scrap ranges and planet names. A
 * transpiler on SpawnScrapInLevel passes the scrap weight array through AjustarPesos, which reads
 * those sets every round. Until the postfix has run, both sets are empty and the weights pass
 * through unchanged.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Reflection.Emit;
using BepInEx;
using HarmonyLib;
using LethalLevelLoader;
using UnityEngine;

namespace BalanceWesley
{
    [BepInPlugin("lethalpack.balancewesley", "Botín y grabaciones de Wesley", "0.1.0")]
    [BepInDependency("imabatby.lethallevelloader", BepInDependency.DependencyFlags.HardDependency)]
    [BepInDependency("JacobG5.WesleyMoons", BepInDependency.DependencyFlags.HardDependency)]
    public sealed class Plugin : BaseUnityPlugin
    {
        private void Awake()
        {
            // PatchAll applies both Harmony-annotated classes in this assembly, Catalogo and
            // Sorteo.
            new Harmony("lethalpack.balancewesley").PatchAll(typeof(Plugin).Assembly);
        }
    }

    [HarmonyPatch(typeof(PatchedContent), "PopulateContentDictionaries")]
    internal static class Catalogo
    {
        /// <summary>
        /// Tagged moons whose scrap weights get adjusted; Repress is left out, though its tape is
        /// still counted.
        /// </summary>
        internal static readonly HashSet<SelectableLevel> Lunas = new HashSet<SelectableLevel>();
        internal static readonly HashSet<Item> Grabaciones = new HashSet<Item>();

        private static readonly HashSet<string> NombresDeGrabaciones = new HashSet<string>(StringComparer.Ordinal)
        {
            "AcidirTapeExtendedItem", "AtlanticaTapeExtendedItem", "EternTapeExtendedItem",
            "FilitriosTapeExtendedItem", "GloomTapeExtendedItem", "GratarTapeExtendedItem",
            "HyveTapeExtendedItem", "JunicTapeExtendedItem", "MotraTapeExtendedItem",
            "OldredTapeExtendedItem", "UtrilTapeExtendedItem", "VindictTapeExtendedItem",
            "HalloweenTapeBExtendedItem", "HalloweenTapeCExtendedItem",
            "HalloweenTapeDExtendedItem", "HalloweenTapeEExtendedItem",
            "HalloweenTapeFExtendedItem", "FloppyDiskExtendedItem",
        };

        [HarmonyPostfix]
        private static void Postfix()
        {
            // Clearing first keeps stale entries out if the dictionaries are populated again.
            Lunas.Clear();
            Grabaciones.Clear();

            foreach (ExtendedLevel extended in PatchedContent.ExtendedLevels)
            {
                // Only levels carrying this exact tag name count, and null tags are skipped.
                if (!extended.ContentTags.Exists(t => t != null && t.contentTagName == "Wesleys Moons Tag"))
                {
                    continue;
                }

                SelectableLevel luna = extended.SelectableLevel;
                if (luna.sceneName != "RepressScene")
                {
                    Lunas.Add(luna);
                }

                // Both the minimum and the maximum scrap count are set for these two scenes.
                switch (luna.sceneName)
                {
                    case "Asteroid13Scene":
                        luna.minScrap = 21;
                        luna.maxScrap = 24;
                        break;
                    case "JunicScene":
                        luna.minScrap = 23;
                        luna.maxScrap = 28;
                        break;
                }
            }

            foreach (ExtendedItem extended in PatchedContent.ExtendedItems)
            {
                // An item counts only if the name, a non-null mod and the author all match.
                if (!NombresDeGrabaciones.Contains(extended.name) || extended.ExtendedMod == null || extended.AuthorName != "MagicWesley")
                {
                    continue;
                }

                Grabaciones.Add(extended.Item);

                // Only these two items have their matching planet renamed from "Asteroid" to
                // "Asteroid-13".
                if (extended.name == "HyveTapeExtendedItem" || extended.name == "FloppyDiskExtendedItem")
                {
                    foreach (var planeta in extended.LevelMatchingProperties.planetNames)
                    {
                        if (planeta.Name == "Asteroid")
                        {
                            planeta.Name = "Asteroid-13";
                        }
                    }
                }
            }
        }
    }

    [HarmonyPatch(typeof(RoundManager), nameof(RoundManager.SpawnScrapInLevel))]
    internal static class Sorteo
    {
        private static IEnumerable<CodeInstruction> Transpiler(IEnumerable<CodeInstruction> instructions)
        {
            List<CodeInstruction> codigo = new List<CodeInstruction>(instructions);

            MethodInfo sortear = AccessTools.Method(typeof(RoundManager), "GetRandomWeightedIndex", new Type[] { typeof(int[]), typeof(System.Random) });
            MethodInfo tabla = AccessTools.Method(typeof(List<int>), nameof(List<int>.ToArray));

            // This is the first call to the weighted pick that takes an int array and a Random.
            int sorteo = codigo.FindIndex(i => i.Calls(sortear));
            // Searches backward from that call for the last List<int>.ToArray, the call that
            // builds the weight array.
            int creacionPesos = sorteo < 0 ? -1 : codigo.FindLastIndex(sorteo, i => i.Calls(tabla));

            FieldInfo multiplicador = AccessTools.Field(typeof(RoundManager), nameof(RoundManager.scrapAmountMultiplier));
            int escalado = codigo.FindIndex(i => i.LoadsField(multiplicador, false));

            // The piece count must be stored into local 1 three instructions after the multiplier
            // load, and before the weights are built; otherwise patching fails.
            if (creacionPesos < 0 || escalado < 0 || escalado + 3 >= creacionPesos || codigo[escalado + 3].opcode != OpCodes.Stloc_1)
            {
                throw new InvalidOperationException("No se reconoce el sorteo de chatarra de Lethal Company v81.");
            }

            // ToArray leaves the array on the stack, then this and local 1 are pushed, so the
            // returned array replaces the original.
            codigo.InsertRange(creacionPesos + 1, new CodeInstruction[]
            {
                new CodeInstruction(OpCodes.Ldarg_0),
                new CodeInstruction(OpCodes.Ldloc_1),
                new CodeInstruction(OpCodes.Call, AccessTools.Method(typeof(Sorteo), nameof(AjustarPesos))),
            });

            return codigo;
        }

        private static int[] AjustarPesos(int[] pesos, RoundManager ronda, int piezas)
        {
            SelectableLevel luna = ronda.currentLevel;

            // Untagged moons and counts of zero or less keep their original weights.
            if (piezas <= 0 || !Catalogo.Lunas.Contains(luna))
            {
                return pesos;
            }

            List<SpawnableItemWithRarity> candidatos = luna.spawnableScrap;
            // A length mismatch means indices would not pair weights with items.
            if (candidatos.Count != pesos.Length)
            {
                return pesos;
            }

            long total = 0;
            long enGrabaciones = 0;
            for (int i = 0; i < pesos.Length; i++)
            {
                if (pesos[i] < 0)
                {
                    return pesos;
                }

                total += pesos[i];
                if (Catalogo.Grabaciones.Contains(candidatos[i].spawnableItem))
                {
                    enGrabaciones += pesos[i];
                }
            }

            if (enGrabaciones == 0)
            {
                return pesos;
            }

            // resto is the total weight of all non-tape scrap.
            long resto = total - enGrabaciones;

            // The target makes the chance of no tape over all draws about two thirds. For example,
            // with 10 pieces and resto 1000: 1.5^0.1−1≈0.0414, so the result rounds up to 42.
            long objetivo = (long)Math.Ceiling(resto * (Math.Pow(1.5, 1.0 / piezas) - 1.0));
            // This only ever raises the tape share, since the new share beats the old one only if
            // objetivo > enGrabaciones. It also skips weights whose new total
            // enGrabaciones*(resto+objetivo) would exceed int.
            if (objetivo <= enGrabaciones || resto + objetivo > int.MaxValue / enGrabaciones)
            {
                return pesos;
            }

            for (int i = 0; i < pesos.Length; i++)
            {
                // Tapes are scaled by objetivo and other items by enGrabaciones, giving a tape
                // share of objetivo/(objetivo+resto). With enGrabaciones 20, that is
                // 840/20840≈0.04 per draw, and 0.96^10≈0.66.
                long factor = Catalogo.Grabaciones.Contains(candidatos[i].spawnableItem) ? objetivo : enGrabaciones;
                pesos[i] = (int)(pesos[i] * factor);
            }

            return pesos;
        }
    }
}
