// The prefabs the game gets through Resources.Load and the spawn pools, built in code. Sprites are
// blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PathologicalGames;
using UnityEngine;
using UnityEngine.UI;
using Welnora.Rush.Gameplay;
using Welnora.Rush.Skin;
using Welnora.UI;
using static Example.Build;

namespace Example
{
    /// <summary>
    /// Registers with EngineHost every prefab the game loads by path, each made by a builder
    /// callback, and registers the HD paths with the very object built for SD. Ui gives a prefab a
    /// RectTransform root and Plain a plain one, and both fill in children through Build.Table.
    /// Register must run before Splash is built, since Scenes.BuildUI reads PopupViewItem. Board
    /// pieces are registered one by one as assets of their own, and the pool object then lists
    /// those same instances.
    /// </summary>
    public static class Prefabs
    {
        /// <summary>
        /// Number of themes: one obstacle, one pipe and one themed button sprite per theme; Scenes
        /// lists one background colour for each.
        /// </summary>
        const int ThemeCount = 16;
        const string TilePrefabName = "Tile";

        /// <summary>
        /// The page of the skin preview (pool "SkinViewItemPool").
        /// </summary>
        public static GameObject PopupViewItem { get; private set; }

        public static void Register()
        {
            // The ": SkinViewItem" line has an empty path, so the component goes on the root
            // itself.
            PopupViewItem = Asset("Pieces/PopupViewItem", () => Ui("PopupViewItem", ": SkinViewItem", "Hero: Image Button", "Enemy: Image Button",
                "TxtName: Text", "TxtOffer: Text", "Buttons/BtnBuy: Button", "Buttons/BtnBuy/TxtPrice: Text", "Buttons/BtnPlay: Button",
                "Buttons/BtnPlay/Text: Text", "Buttons/BtnReverse: Button", "Buttons/BtnLike: Button", "Buttons/BtnLike/Text: Text"));
            Asset("PopupViewItemHolder", () => Ui("PopupViewItemHolder"));
            Asset("SkinPairUI", () =>
            {
                // The '!' lines hide only Like/Text, Follow/Text and ExclamationIcon; Like and
                // Follow themselves stay active.
                GameObject item = Ui("SkinPairUI", ": SkinPairUI", "Button: Image Button", "Button/Border: Image", "Button/BorderSelected: Image",
                    "Button/SkinPair/HeroIcon: Image", "Button/SkinPair/EnemyIcon: Image", "Button/States/Locked", "Button/States/Unlocked",
                    "Button/States/Selected", "Button/Price/GemIcon: Image", "Button/Price/TxtPrice: Text", "!Button/Price/Like/Text: Text",
                    "!Button/Price/Follow/Text: Text", "Button/TxtNames: Text", "!ExclamationIcon: Image");
                // Object references are assigned here because Table only creates objects and adds
                // components.
                item.GetComponent<SkinPairUI>().skinNamesText = Add<Text>(item, "Button/TxtNames");
                // textsToReparent starts as an empty list rather than unset.
                item.GetComponent<SkinPairUI>().textsToReparent = new List<Transform>();
                return item;
            });

            // The HD path gets the already built instance, so SD and HD loads return the same
            // object.
            GameObject skins = Asset("Skins/SkinItemsSD", BuildSkins);
            EngineHost.RegisterPrefab("Skins/SkinItemsHD", skins);
            GameObject uiResources = Asset("UI/UIResourcesSD", BuildUIResources);
            EngineHost.RegisterPrefab("UI/UIResourcesHD", uiResources);

            // The pieces are assets of their own, made before the pool object that lists them.
            Dictionary<string, List<GameObject>> pieces = BuildPieces();
            // The lambda captures the pieces built just above, so the pool lists exactly the
            // objects registered under Pieces/.
            GameObject pool = Asset("PoolSd", () => BuildPools(pieces));
            EngineHost.RegisterPrefab("PoolHd", pool);
            GameObject pipeGem = Asset("PipeGem_sd", () => Plain("PipeGem", ": PipeGem", "View: SpriteRenderer"));
            EngineHost.RegisterPrefab("PipeGem_hd", pipeGem);
            foreach (string side in new[] { "Left", "Right" })
            {
                // Both the left and the right tutorial tile get an SD and an HD path that share
                // one object.
                GameObject tile = Asset("Tiles/sd/TutorialTile" + side, () => Plain("TutorialTile" + side, ": SpriteRenderer"));
                EngineHost.RegisterPrefab("Tiles/hd/TutorialTile" + side, tile);
            }
            Asset("Platforms/PlatformCollider", () => Plain("PlatformCollider", ": PlatformCollider"));
        }

        static GameObject Asset(string path, Func<GameObject> build)
        {
            return EngineHost.RegisterPrefab(path, build);
        }

        static GameObject Ui(string name, params string[] table)
        {
            var root = new GameObject(name, typeof(RectTransform));
            Table(root, table);
            return root;
        }

        static GameObject Plain(string name, params string[] table)
        {
            var root = new GameObject(name);
            Table(root, table);
            return root;
        }

        static Dictionary<string, List<GameObject>> BuildPieces()
        {
            // Keys are the pool names, and each piece's tag is chosen to match its pool. "Pipe"
            // holds Pipe0..Pipe15 plus PipeBonus, 17 in all. "Gem" holds Gem, GemBonus and
            // GemFloater, all tagged Gem. "Default" gets a pool with no prefabs.
            return new Dictionary<string, List<GameObject>>
            {
                ["Obstacle"] = Enumerable.Range(0, ThemeCount).Select(i => Obstacle("Obstacle" + i)).ToList(),
                ["Pipe"] = Enumerable.Range(0, ThemeCount).Select(i => "Pipe" + i).Append("PipeBonus").Select(Pipe).ToList(),
                ["Gem"] = new List<GameObject> { Gem("Gem"), Gem("GemBonus"), Piece("GemFloater", "Gem", ": GemFloater", "Text: Text") },
                ["Slider"] = new List<GameObject> { Piece("Slider", "Slider", ": View", "View: SpriteRenderer") },
                ["Tile"] = new List<GameObject> { Piece(TilePrefabName, "Tile", ": View", "View: SpriteRenderer") },
                ["Default"] = new List<GameObject>()
            };
        }

        /// <summary>
        /// The PoolManager object: one SpawnPool per pool name, holding the board pieces.
        /// </summary>
        static GameObject BuildPools(Dictionary<string, List<GameObject>> pools)
        {
            var root = new GameObject("PoolSd");
            foreach (var pair in pools)
            {
                // Each pool is a child of the root named after its key, and poolName below repeats
                // the key.
                var pool = Add<SpawnPool>(root, pair.Key);
                pool.poolName = pair.Key;
                // SpawnPool lists transforms, so each piece is added by its transform.
                pool.prefabs.AddRange(pair.Value.Select(p => p.transform));
            }
            return root;
        }

        /// <summary>
        /// A board piece: its own asset (outside the pool object), tagged with its pool name, which is
        /// where the board returns it.
        /// </summary>
        static GameObject Piece(string name, string tag, params string[] table)
        {
            // Asset path is "Pieces/" plus the name, e.g. Obstacle3 is registered at
            // Pieces/Obstacle3 and tagged Obstacle.
            return Asset("Pieces/" + name, () =>
            {
                GameObject piece = Plain(name, table);
                piece.tag = tag;
                return piece;
            });
        }

        static GameObject Obstacle(string name)
        {
            return Piece(name, "Obstacle", ": ObstacleView", "View: SpriteRenderer", "ViewBottom: SpriteRenderer");
        }

        /// <summary>
        /// The pipe's "PipeEnter" clip ends with the event RunScreenFade, once the hero has sunk in.
        /// </summary>
        static GameObject Pipe(string name)
        {
            // The Animator sits on the pipe root next to ObstacleView; the PipeAnimation child
            // starts inactive.
            GameObject pipe = Piece(name, "Pipe", ": ObstacleView Animator", "View: SpriteRenderer", "ViewBottom: SpriteRenderer", "!PipeAnimation");
            EngineHost.AddAnimationEvent(pipe.GetComponent<Animator>(), "PipeEnter", "RunScreenFade", 0.8f);
            return pipe;
        }

        static GameObject Gem(string name)
        {
            GameObject gem = Piece(name, "Gem", ": View Gem Animator", "View: SpriteRenderer", "Point: SpriteRenderer");
            // point is wired to the SpriteRenderer on the Point child, which the table line just
            // above created.
            gem.GetComponent<Gem>().point = gem.transform.Find("Point").GetComponent<SpriteRenderer>();
            return gem;
        }

        /// <summary>
        /// Every character (SkinItems) and every pair (SkinPairs, named after its two characters:
        /// "DroidApple" = Droid vs Apple). The first pair is free.
        /// </summary>
        static GameObject BuildSkins()
        {
            var root = new GameObject("SkinItems");
            var items = new List<SkinItem>();
            // One SkinItem child per SkinId value, named after it, with every sprite a new empty
            // Sprite.
            foreach (SkinId id in Enum.GetValues(typeof(SkinId)))
            {
                SkinItem item = Add<SkinItem>(root, id.ToString());
                item.skinId = id;
                item.leftSprite = new Sprite();
                item.rightSprite = new Sprite();
                item.leftReverseSprite = new Sprite();
                item.rightReverseSprite = new Sprite();
                item.faceLeftSprite = new Sprite();
                item.faceRightSprite = new Sprite();
                items.Add(item);
            }
            // _skinItems is filled through Build.Set, which also reaches non-public fields.
            Set(root.AddComponent<SkinItems>(), "_skinItems", items);

            // Longer names come first in the alternation, so where one skin name is a prefix of
            // another the longer one is tried first; the ^ and $ anchors make the two groups cover
            // the whole pair name.
            string[] names = Enum.GetNames(typeof(SkinId)).OrderByDescending(n => n.Length).ToArray();
            var pattern = new Regex("^(" + string.Join("|", names) + ")(" + string.Join("|", names) + ")$");
            int order = 0;
            foreach (SkinPairID id in Enum.GetValues(typeof(SkinPairID)))
            {
                // A pair name that is not two skin names leaves the groups empty, and the
                // Enum.Parse calls below then throw.
                Match match = pattern.Match(id.ToString());
                SkinPair pair = Add<SkinPair>(root, "SkinPairs/" + id);
                pair.Id = id;
                pair.order = order;
                // First pair free, then 50 × (1 + order mod 4): order 1 → 100, 2 → 150, 3 → 200, 4
                // → 50, 5 → 100.
                pair.price = order == 0 ? 0 : 50 * (1 + order % 4);
                pair.isEnabled = true;
                Set(pair, "_firstSkinId", Enum.Parse(typeof(SkinId), match.Groups[1].Value));
                Set(pair, "_secontSkinId", Enum.Parse(typeof(SkinId), match.Groups[2].Value));
                order++;
            }
            // The SkinPairs component goes on the object that already holds every pair as a child.
            Add<SkinPairs>(root, "SkinPairs");
            return root;
        }

        static GameObject BuildUIResources()
        {
            var root = new GameObject("UIResources");
            var manager = root.AddComponent<UIResourceManager>();
            // One named sprite, the start popup logo; Button is the only themed image type, with
            // ThemeCount sprites, one per theme.
            Set(manager, "_namedSprites", new List<UIResourceManager.NamedSprite>
            {
                new UIResourceManager.NamedSprite { name = UIResourceName.StartPopupLogo, sprite = new Sprite() }
            });
            Set(manager, "_themedSprites", new List<UIResourceManager.ThemedSprites>
            {
                new UIResourceManager.ThemedSprites { type = UIImageType.Button, sprites = Enumerable.Range(0, ThemeCount).Select(i => new Sprite()).ToList() }
            });
            return root;
        }
    }
}
