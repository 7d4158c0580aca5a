/*
 * Rearranges the spectator player boxes on the game HUD into columns of four after the game's own
 * update of those boxes runs. The plugin's startup applies the Harmony patch, and the postfix then
 * lays out each visible box by its order among the visible boxes.
 */
using System.Collections.Generic;
using BepInEx;
using GameNetcodeStuff;
using HarmonyLib;
using UnityEngine;

namespace ListaEspectadores
{
    [BepInPlugin("pellatro.listaespectadores", "Lista de espectadores", "0.1.0")]
    [BepInDependency("me.swipez.melonloader.morecompany", BepInDependency.DependencyFlags.HardDependency)]
    public sealed class Plugin : BaseUnityPlugin
    {
        private void Awake()
        {
            // Only the patches declared on Distribucion are applied.
            new Harmony("pellatro.listaespectadores").CreateClassProcessor(typeof(Distribucion)).Patch();
        }
    }

    [HarmonyPatch(typeof(HUDManager), nameof(HUDManager.UpdateBoxesSpectateUI))]
    internal static class Distribucion
    {
        private const int FilasPorColumna = 4;
        private const int OrigenX = -64;
        private const int AnchoColumna = 230;
        private const int AltoFila = 70;

        /// <summary>
        /// Lowest priority and the HarmonyAfter list make this postfix run after the named mods'
        /// patches, so its positions are the final ones.
        /// </summary>
        [HarmonyPostfix]
        [HarmonyPriority(Priority.Last)]
        [HarmonyAfter("me.swipez.melonloader.morecompany", "Emil.UsualScrap")]
        private static void Postfix(Dictionary<Animator, PlayerControllerB> ___spectatingPlayerBoxes)
        {
            var indice = 0;
            foreach (var animator in ___spectatingPlayerBoxes.Keys)
            {
                // Null or inactive boxes are skipped without advancing indice, so hidden boxes
                // leave no gaps.
                if (animator == null || !animator.gameObject.activeSelf) continue;

                var rt = (RectTransform)animator.transform;
                // Integer division picks the column and the remainder the row, e.g. indice 5 gives
                // (-64 + 1*230, -1*70) = (166, -70).
                var destino = new Vector2(
                    OrigenX + indice / FilasPorColumna * AnchoColumna,
                    -(indice % FilasPorColumna) * AltoFila);
                // Skips the assignment when the box is already in place.
                if (rt.anchoredPosition != destino) rt.anchoredPosition = destino;
                indice++;
            }
        }
    }
}
