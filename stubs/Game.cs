// Stand-in for the game's own classes: only the members the plug-ins use, with the scrap roll and the
// spectator boxes in plain form. Spawning an item stands as keeping it in spawnedScrap.
using System.Collections.Generic;
using System.Linq;
using GameNetcodeStuff;
using UnityEngine;

public class Item : ScriptableObject
{
}

public class SpawnableItemWithRarity
{
    public Item spawnableItem;
    public int rarity;
}

public class SelectableLevel : ScriptableObject
{
    public string sceneName;
    public int minScrap;
    public int maxScrap;
    public List<SpawnableItemWithRarity> spawnableScrap = new List<SpawnableItemWithRarity>();
}

public class RoundManager
{
    public SelectableLevel currentLevel;
    public float scrapAmountMultiplier = 1f;
    public System.Random scrapRandom = new System.Random();
    public List<Item> spawnedScrap = new List<Item>();

    /// <summary>
    /// The piece count must be stored in local 1, and the weights built by List.ToArray before the
    /// first weighted draw: BalanceWesley's transpiler looks for that layout.
    /// </summary>
    public void SpawnScrapInLevel()
    {
        System.Random random = scrapRandom;
        int piezas = (int)(random.Next(currentLevel.minScrap, currentLevel.maxScrap) * scrapAmountMultiplier);
        int[] pesos = currentLevel.spawnableScrap.Select(s => s.rarity).ToList().ToArray();
        spawnedScrap.Clear();
        for (int i = 0; i < piezas; i++)
        {
            spawnedScrap.Add(currentLevel.spawnableScrap[GetRandomWeightedIndex(pesos, random)].spawnableItem);
        }
    }

    public int GetRandomWeightedIndex(int[] weights, System.Random randomSeed)
    {
        int tirada = randomSeed.Next(weights.Sum());
        int indice = 0;
        while ((tirada -= weights[indice]) >= 0)
        {
            indice++;
        }

        return indice;
    }
}

public class HUDManager
{
    public List<PlayerControllerB> players = new List<PlayerControllerB>();
    private Dictionary<Animator, PlayerControllerB> spectatingPlayerBoxes = new Dictionary<Animator, PlayerControllerB>();

    /// <summary>
    /// Gives each dead player a box, hides the boxes of living ones and stacks the active boxes in
    /// one column.
    /// </summary>
    public void UpdateBoxesSpectateUI()
    {
        foreach (PlayerControllerB player in players)
        {
            Animator caja = spectatingPlayerBoxes.FirstOrDefault(par => par.Value == player).Key;
            if (caja != null)
            {
                caja.gameObject.SetActive(player.isPlayerDead);
            }
            else if (player.isPlayerDead)
            {
                GameObject objeto = new GameObject();
                objeto.AddComponent<RectTransform>();
                spectatingPlayerBoxes.Add(objeto.AddComponent<Animator>(), player);
            }
        }

        int fila = 0;
        foreach (Animator caja in spectatingPlayerBoxes.Keys.Where(c => c.gameObject.activeSelf))
        {
            ((RectTransform)caja.transform).anchoredPosition = new Vector2(0, -70 * fila++);
        }
    }
}

namespace GameNetcodeStuff
{
    public class PlayerControllerB
    {
        public bool isPlayerDead;
    }
}
