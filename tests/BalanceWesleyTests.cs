/*
 * Tests the Wesley balancing patches through fake LethalLevelLoader content that is rebuilt before
 * each test. It checks which moons and tape items the catalog picks up, and how scrap rolls change
 * once it has. Each test registers levels and items, calls PopulateContentDictionaries to fill the
 * catalog, and then asserts on Catalogo or on seeded scrap rolls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BalanceWesley;
using LethalLevelLoader;
using Xunit;

namespace Tests
{
    public class BalanceWesleyTests
    {
        private static readonly ContentTag Wesley = new ContentTag { contentTagName = "Wesleys Moons Tag" };

        /// <summary>
        /// xUnit builds a new instance for every test, so this empties the static content lists
        /// each time and stops one test's levels and items from leaking into the next.
        /// </summary>
        public BalanceWesleyTests()
        {
            Arranque.Asegurar();
            PatchedContent.ExtendedLevels.Clear();
            PatchedContent.ExtendedItems.Clear();
        }

        private static SelectableLevel Luna(string escena, bool etiquetada)
        {
            SelectableLevel luna = new SelectableLevel { sceneName = escena, minScrap = 20, maxScrap = 21 };
            ExtendedLevel extendida = new ExtendedLevel { SelectableLevel = luna };
            if (etiquetada)
            {
                extendida.ContentTags.Add(Wesley);
            }

            PatchedContent.ExtendedLevels.Add(extendida);
            return luna;
        }

        private static ExtendedItem Objeto(string nombre, string autor = "MagicWesley", bool conMod = true)
        {
            // A null ExtendedMod lets a test register an item that has no mod attached.
            ExtendedItem extendido = new ExtendedItem { name = nombre, AuthorName = autor, ExtendedMod = conMod ? new ExtendedMod() : null, Item = new Item() };
            extendido.LevelMatchingProperties.planetNames.Add(new StringWithRarity { Name = "Asteroid" });
            PatchedContent.ExtendedItems.Add(extendido);
            return extendido;
        }

        // Share of 2000 seeded rolls of 20 pieces with at least one tape, beside 900 weight of other scrap.
        private static double ConCinta(SelectableLevel luna, Item cinta, int pesoCinta)
        {
            // Against the weight of 900 here, a tape weight of 1 would by itself appear in only
            // about 2% of rolls of 20 pieces.
            luna.spawnableScrap.Add(new SpawnableItemWithRarity { spawnableItem = new Item(), rarity = 900 });
            luna.spawnableScrap.Add(new SpawnableItemWithRarity { spawnableItem = cinta, rarity = pesoCinta });
            // The fixed seed makes the 2000 rolls repeat exactly, so the range checks do not
            // flake.
            RoundManager ronda = new RoundManager { currentLevel = luna, scrapRandom = new Random(7) };
            int conCinta = 0;
            for (int i = 0; i < 2000; i++)
            {
                ronda.SpawnScrapInLevel();
                conCinta += ronda.spawnedScrap.Contains(cinta) ? 1 : 0;
            }

            return conCinta / 2000.0;
        }

        [Fact]
        public void CatalogoAnotaLunasYCintasDeWesley()
        {
            SelectableLevel asteroide = Luna("Asteroid13Scene", true);
            SelectableLevel junic = Luna("JunicScene", true);
            Luna("RepressScene", true);
            // An untagged level with a tagged level's scene name must not be counted as a Wesley
            // moon.
            Luna("Asteroid13Scene", false);
            ExtendedItem hyve = Objeto("HyveTapeExtendedItem");
            ExtendedItem disco = Objeto("FloppyDiskExtendedItem");
            ExtendedItem gloom = Objeto("GloomTapeExtendedItem");
            // Only tape-like items by the expected author that have a mod attached count, so these
            // two items and the plain scrap item must stay out.
            Objeto("EternTapeExtendedItem", "OtroAutor");
            Objeto("UtrilTapeExtendedItem", conMod: false);
            Objeto("ChatarraExtendedItem");

            PatchedContent.PopulateContentDictionaries();

            Assert.Equal(new[] { asteroide, junic }, Catalogo.Lunas.OrderBy(l => l.sceneName));
            // Only catalogued moons are changed: Asteroid goes from 20/21 to 21/24 and Junic from
            // 20/21 to 23/28.
            Assert.Equal((21, 24, 23, 28), (asteroide.minScrap, asteroide.maxScrap, junic.minScrap, junic.maxScrap));
            Assert.Equal(new HashSet<Item> { hyve.Item, disco.Item, gloom.Item }, Catalogo.Grabaciones);
            Assert.Equal(new[] { "Asteroid-13", "Asteroid-13", "Asteroid" }, new[] { hyve, disco, gloom }.Select(o => o.LevelMatchingProperties.planetNames[0].Name));

            // Index 1 is Junic, so the rebuilt catalog must drop it, which shows that each
            // repopulation replaces the catalog rather than adding to it.
            PatchedContent.ExtendedLevels.RemoveAt(1);
            PatchedContent.ExtendedItems.Remove(gloom);
            PatchedContent.PopulateContentDictionaries();

            Assert.Equal(new[] { asteroide }, Catalogo.Lunas);
            Assert.Equal(new HashSet<Item> { hyve.Item, disco.Item }, Catalogo.Grabaciones);
        }

        [Fact]
        public void SorteoDaUnaCintaEnUnTercioDeLasRondas()
        {
            SelectableLevel luna = Luna("EternScene", true);
            Item cinta = Objeto("EternTapeExtendedItem").Item;
            PatchedContent.PopulateContentDictionaries();

            // With a tape weight of 1 among 900, the catalogued Etern moon still has to give a
            // tape in roughly a third of rounds.
            Assert.InRange(ConCinta(luna, cinta, 1), 0.30, 0.37);
        }

        [Theory]
        [InlineData("RepressScene", 1)]
        [InlineData("EternScene", 100)]
        public void SorteoDejaLasProbabilidadesSinCatalogoOConCintasPesadas(string escena, int pesoCinta)
        {
            SelectableLevel luna = Luna(escena, true);
            Item cinta = Objeto("EternTapeExtendedItem").Item;
            PatchedContent.PopulateContentDictionaries();

            // Chance that at least one of 20 pieces is the tape. For weight 100 that is 1 − 0.9^20
            // ≈ 0.878, and for Repress with weight 1 about 0.022, the untouched odds.
            double esperado = 1 - Math.Pow(900.0 / (900 + pesoCinta), 20);
            Assert.InRange(ConCinta(luna, cinta, pesoCinta), esperado - 0.03, esperado + 0.03);
        }
    }
}
