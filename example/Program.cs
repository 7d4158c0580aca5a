// Plays the host's part: starts both plug-ins as Unity would, then makes the game's calls and prints
// what came back.
using System;
using System.Collections.Generic;
using System.Linq;
using GameNetcodeStuff;
using HarmonyLib;
using LethalLevelLoader;
using UnityEngine;

new GameObject().AddComponent<BalanceWesley.Plugin>();
new GameObject().AddComponent<ListaEspectadores.Plugin>();

// A content mod registers its moons and items, then the loader builds its dictionaries.
ContentTag wesley = new ContentTag { contentTagName = "Wesleys Moons Tag" };
SelectableLevel[] lunas = new[] { "Asteroid13Scene", "JunicScene", "RepressScene", "ExperimentationScene" }
    .Select(escena => new SelectableLevel { sceneName = escena, minScrap = 10, maxScrap = 12 }).ToArray();
foreach (SelectableLevel luna in lunas)
{
    ExtendedLevel extendida = new ExtendedLevel { SelectableLevel = luna };
    if (luna != lunas[3])
    {
        extendida.ContentTags.Add(wesley);
    }

    PatchedContent.ExtendedLevels.Add(extendida);
}

foreach ((string nombre, string autor) in new[] { ("HyveTapeExtendedItem", "MagicWesley"), ("GloomTapeExtendedItem", "OtroAutor"), ("ChatarraExtendedItem", "MagicWesley") })
{
    ExtendedItem extendido = new ExtendedItem { name = nombre, AuthorName = autor, ExtendedMod = new ExtendedMod(), Item = new Item() };
    extendido.LevelMatchingProperties.planetNames.Add(new StringWithRarity { Name = "Asteroid" });
    PatchedContent.ExtendedItems.Add(extendido);
}

Item cinta = PatchedContent.ExtendedItems[0].Item;
PatchedContent.PopulateContentDictionaries();

foreach (SelectableLevel luna in lunas)
{
    Console.WriteLine($"{luna.sceneName}: {luna.minScrap}-{luna.maxScrap} piezas");
}

Console.WriteLine("Planetas de la cinta Hyve: " + string.Join(", ", PatchedContent.ExtendedItems[0].LevelMatchingProperties.planetNames.Select(p => p.Name)));

// The same scrap on a Wesley moon and on an untagged one: 400 weight of other scrap, 2 of a tape.
foreach (SelectableLevel luna in new[] { lunas[0], lunas[3] })
{
    luna.spawnableScrap.Add(new SpawnableItemWithRarity { spawnableItem = new Item(), rarity = 400 });
    luna.spawnableScrap.Add(new SpawnableItemWithRarity { spawnableItem = cinta, rarity = 2 });
    RoundManager ronda = new RoundManager { currentLevel = luna, scrapRandom = new System.Random(81) };
    int conCinta = 0;
    for (int i = 0; i < 2000; i++)
    {
        ronda.SpawnScrapInLevel();
        conCinta += ronda.spawnedScrap.Contains(cinta) ? 1 : 0;
    }

    Console.WriteLine($"{luna.sceneName}: {conCinta / 2000.0:P1} de las rondas con al menos una cinta");
}

// Eight players, six of them dead; then one comes back to life.
HUDManager hud = new HUDManager();
for (int i = 0; i < 8; i++)
{
    hud.players.Add(new PlayerControllerB { isPlayerDead = i < 6 });
}

Dictionary<Animator, PlayerControllerB> cajas = Traverse.Create(hud).Field<Dictionary<Animator, PlayerControllerB>>("spectatingPlayerBoxes").Value;
for (int pasada = 1; pasada <= 2; pasada++)
{
    hud.UpdateBoxesSpectateUI();
    Console.WriteLine($"Pasada {pasada}: " + string.Join(" ", cajas.Keys.Select(c => c.gameObject.activeSelf ? ((RectTransform)c.transform).anchoredPosition.ToString() : "oculta")));
    hud.players[1].isPlayerDead = false;
}
