/*
 * Checks that the spectator list shows one box for each dead player, laid out in columns of four
 * that are 70 units apart and 230 units between columns, and that boxes are hidden rather than
 * removed when a player revives.
 */
using System.Collections.Generic;
using System.Linq;
using GameNetcodeStuff;
using HarmonyLib;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ListaEspectadoresTests
    {
        [Fact]
        public void DistribucionPoneLasCajasActivasEnColumnasDeCuatro()
        {
            Arranque.Asegurar();
            HUDManager hud = new HUDManager();
            for (int i = 0; i < 8; i++)
            {
                hud.players.Add(new PlayerControllerB { isPlayerDead = i < 6 });
            }

            // The private box map is read through Harmony's Traverse so the test can check each
            // box's active state and anchored position.
            Dictionary<Animator, PlayerControllerB> cajas = Traverse.Create(hud).Field<Dictionary<Animator, PlayerControllerB>>("spectatingPlayerBoxes").Value;
            List<Vector2> Activas() => cajas.Keys.Where(c => c.gameObject.activeSelf).Select(c => ((RectTransform)c.transform).anchoredPosition).ToList();

            hud.UpdateBoxesSpectateUI();
            Assert.Equal(new[] { new Vector2(-64, 0), new Vector2(-64, -70), new Vector2(-64, -140), new Vector2(-64, -210), new Vector2(166, 0), new Vector2(166, -70) }, Activas());

            hud.players[2].isPlayerDead = false;
            hud.UpdateBoxesSpectateUI();
            // Reviving player 2 leaves six boxes in the map. Only its box goes inactive, so the
            // next five active boxes are placed again from the first slot.
            Assert.Equal(6, cajas.Count);
            Assert.Equal(new[] { new Vector2(-64, 0), new Vector2(-64, -70), new Vector2(-64, -140), new Vector2(-64, -210), new Vector2(166, 0) }, Activas());
        }
    }
}
