/*
 * Builds the placeholder scene that GAME runs on and returns its GAME component. Build resets
 * Player and names the layers. It then creates the GAME object switched off, fills GAME's fields
 * with scene objects and prefabs, and switches it on only at the very end, once those references
 * are set. The helpers stack: Make places an empty object, Shape adds a fresh mesh and renderer,
 * Box adds a collider, Button adds the Button tag and layer, and Item turns a Box into a prefab
 * with a Rigidbody. Text, Zone, Effect, Sound and Option build on Make.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

namespace LD40.Example
{
    /// <summary>
    /// The scene that the Unity project would hold, built from blank placeholders: every object
    /// that GAME's fields and the scripts reach. The camera stands at (0, 11, -12); the loot drop
    /// screen looks at the drop zone and the wall behind it (z = 12), the shop at the top of that
    /// wall, and the inventory at the floor under the camera.
    /// </summary>
    public static class Scene
    {
        public static GAME Build()
        {
            Player.Reset();
            // Each name's index is its layer number: LootBox is 8, Loot 9, ItemDecorative 10,
            // Button 11 and TextWithPhysics 12, and 3, 6 and 7 stay unnamed. The copy has to come
            // before any NameToLayer call below.
            string[] layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "LootBox", "Loot", "ItemDecorative", "Button", "TextWithPhysics" };
            layers.CopyTo(LayerMask.Names, 0);

            GameObject goGame = new GameObject("GAME");
            goGame.SetActive(false);
            GAME game = goGame.AddComponent<GAME>();

            GameObject goCamera = Make("Main Camera", new Vector3(0f, 11f, -12f), Vector3.one, null);
            // A 15 degree turn about x tilts the camera's forward axis down to about (0, -0.26,
            // 0.97), aiming from (0, 11, -12) towards the drop zone and the wall.
            goCamera.transform.localEulerAngles = new Vector3(15f, 0f, 0f);
            game.mainCamera = goCamera.AddComponent<Camera>();
            goCamera.AddComponent<AudioSource>();
            goCamera.AddComponent<Bloom>();

            game.TLootBoxesParent = Make("LootBoxes", Vector3.zero, Vector3.one, null).transform;
            game.TLootParent = Make("Loots", Vector3.zero, Vector3.one, null).transform;
            game.TOutline = Shape("Outline", Vector3.zero, Vector3.one, null).transform;
            // The outline starts hidden.
            game.TOutline.gameObject.SetActive(false);
            // Bare objects with no mesh or collider; Host's arrow command only reads their
            // activeSelf and calls GAME's click handlers directly.
            game.ButtonArrowUp = new GameObject("ArrowUp");
            game.ButtonArrowDown = new GameObject("ArrowDown");

            // Loot drop screen: the grinder on the right, the kill box on the left, the inventory
            // zone on the floor from under the drop zone to under the camera.
            Transform grinder = Zone("Grinder", new Vector3(8.5f, 3f, 4f), new Vector3(4f, 6f, 14f), TriggerType.Incinerator);
            // The grinder's Rotation has the y axis as its factor, and its list holds only the
            // turbine, which sits low in the grinder at the same x and z.
            Rotation rotation = grinder.gameObject.AddComponent<Rotation>();
            rotation.rotationFactor = Vector3.up;
            rotation.listObjectsToRotate = new List<Transform> { Make("Turbine", new Vector3(8.5f, 0.5f, 4f), Vector3.one, null).transform };
            // The kill box mirrors the grinder at x = -8.5, with the same size.
            Zone("KillBox", new Vector3(-8.5f, 3f, 4f), new Vector3(4f, 6f, 14f), TriggerType.KillBox);
            Zone("InventoryZone", new Vector3(0f, 1.25f, -0.5f), new Vector3(12f, 4.5f, 19f), TriggerType.Inventory);
            // grinder.position is reused below to place the grind effect, the drop-zone marker and
            // its arrows, and the grinder sound.
            game.SpawnPointIncinerator = Make("IncineratorSpawnPoint", new Vector3(6f, 8f, 2f), Vector3.one, null).transform;
            game.TVFXLootGrind = Effect("GrindEffect", grinder.position, null);
            // GrindSparks is a child of GrindEffect, so Show lists it under that effect.
            Effect("GrindSparks", grinder.position, game.TVFXLootGrind);
            game.TVFXSmoke = Effect("Smoke", Vector3.zero, null);
            game.TVfxGrinderDropZone = Make("GrinderDropZone", grinder.position, Vector3.one, null).transform;
            // The drop-zone marker holds DropZoneArrows, with its three arrow shapes, and a glow
            // shape, all at the grinder's position.
            GameObject arrows = Make("DropZoneArrows", grinder.position, Vector3.one, game.TVfxGrinderDropZone);
            Shape("DropZoneArrow1", grinder.position, Vector3.one, arrows.transform);
            Shape("DropZoneArrow2", grinder.position, Vector3.one, arrows.transform);
            Shape("DropZoneArrow3", grinder.position, Vector3.one, arrows.transform);
            Shape("DropZoneGlow", grinder.position, Vector3.one, game.TVfxGrinderDropZone);

            game.TextDropZoneRealMoney = Text("RealMoney", new Vector3(-4f, 15f, 12f), null);
            game.TextDropZoneGold = Text("Gold", new Vector3(0f, 15f, 12f), null);
            game.TextDropZonePowerLevel = Text("PowerLevel", new Vector3(4f, 15f, 12f), null);
            // The panel spots are the texts' own transforms rather than separate markers, so
            // moving a spot moves its text.
            game.TPanelSpotDropZoneRealMoney = game.TextDropZoneRealMoney.transform;
            game.TPanelSpotDropZoneGold = game.TextDropZoneGold.transform;
            game.TPanelSpotDropZonePowerLevel = game.TextDropZonePowerLevel.transform;
            game.textProgressMonthDay = Text("MonthDay", new Vector3(-4f, 13.5f, 12f), null);
            // Progress bars start with x scale 0, an empty bar 0.2 high.
            game.tProgressBarDays = Shape("DayBar", new Vector3(-4f, 13f, 12f), new Vector3(0f, 0.2f, 0.1f), null).transform;
            game.tProgressBarMonths = Shape("MonthBar", new Vector3(-4f, 12.6f, 12f), new Vector3(0f, 0.2f, 0.1f), null).transform;
            game.textProgressXPDropZone = Text("XP", new Vector3(4f, 13.5f, 12f), null);
            game.tProgressBarXPDropZone = Shape("XPBar", new Vector3(4f, 13f, 12f), new Vector3(0f, 0.2f, 0.1f), null).transform;

            game.tButtonsEuroBuy = new Transform[6];
            for (int i = 0; i < 6; i++)
            {
                // Six bank buttons form a column at x = -12: y = 9 - 1.2i gives 9, 7.8, 6.6, 5.4,
                // 4.2 and 3.
                game.tButtonsEuroBuy[i] = Button("BankButton" + (i + 1), new Vector3(-12f, 9f - i * 1.2f, 12f), new Vector3(2f, 1f, 0.2f), null);
            }
            game.DisclaimerNote = Text("DisclaimerNote", new Vector3(-12f, 10.5f, 12f), null).transform;
            game.tButtonGoldBuy = Button("GoldBuyButton", new Vector3(-12f, 1.5f, 12f), new Vector3(2f, 1f, 0.2f), null);
            // The cost text is a child of the gold button and sits 0.2 in front of it, on the
            // camera's side.
            game.textButtonGoldBuyCost = Text("GoldBuyCost", new Vector3(-12f, 1.5f, 11.8f), game.tButtonGoldBuy);

            game.ListTHintPages = new List<Transform>();
            for (int i = 0; i < 3; i++)
            {
                game.ListTHintPages.Add(Text("HintPage" + (i + 1), new Vector3(12f, 8f, 12f), null).transform);
                // The three hint pages share one spot, and only the first starts active, so one
                // page shows at a time. The buttons sit above it at y 10 and below it at y 6.
                game.ListTHintPages[i].gameObject.SetActive(i == 0);
            }
            game.HintPanelButtonUp = Button("HintButtonUp", new Vector3(12f, 10f, 12f), new Vector3(1f, 0.6f, 0.2f), null);
            Shape("HintButtonUpArrow", new Vector3(12f, 10f, 11.8f), new Vector3(0.5f, 0.3f, 0.1f), game.HintPanelButtonUp);
            game.HintPanelButtonDown = Button("HintButtonDown", new Vector3(12f, 6f, 12f), new Vector3(1f, 0.6f, 0.2f), null);
            Shape("HintButtonDownArrow", new Vector3(12f, 6f, 11.8f), new Vector3(0.5f, 0.3f, 0.1f), game.HintPanelButtonDown);

            // Shop screen: the improvements, the options and the stats pages above the wall.
            game.DestinationPointImprovements = Make("Improvements", new Vector3(2f, 20f, 12f), Vector3.one, null).transform;
            // Six option bars stack down from y 24 to 19. The third argument is the starting fill
            // width: Music and Bloom start at half, SFX full, and the three invert options empty.
            game.tProgressBarOptionMusic = Option("Music", 24f, 0.5f);
            game.tProgressBarOptionSFX = Option("SFX", 23f, 1f);
            game.tProgressBarOptionBloom = Option("Bloom", 22f, 0.5f);
            game.tProgressBarOptionInvertMousewheel = Option("InvertMousewheel", 21f, 0f);
            game.tProgressBarOptionInvertRotationX = Option("InvertRotationX", 20f, 0f);
            game.tProgressBarOptionInvertRotationY = Option("InvertRotationY", 19f, 0f);
            game.tmLuckLootBox = Text("LuckLootBox", new Vector3(6f, 24f, 12f), null);
            game.tmLuckLoot = Text("LuckLoot", new Vector3(6f, 23f, 12f), null);
            game.tmDropRatesLootBox = Text("DropRatesLootBox", new Vector3(6f, 22f, 12f), null);
            game.tmDropRatesLoot = Text("DropRatesLoot", new Vector3(7.5f, 22f, 12f), null);
            game.tmCurrentLootBoxGrade = Text("CurrentLootBoxGrade", new Vector3(9f, 22f, 12f), null);
            game.tmCoinBonuses = Text("CoinBonuses", new Vector3(6f, 19f, 12f), null);
            game.tmCoinValues = Text("CoinValues", new Vector3(7.5f, 19f, 12f), null);

            // Inventory screen: the slots, the clear button and the panels on the floor.
            game.oInventorySlots = new GameObject[8];
            for (int i = 0; i < 8; i++)
            {
                // Eight slots in four columns and two rows. x = -6.75 + 4.5 × (i % 4) gives -6.75,
                // -2.25, 2.25 and 6.75; z is -5 for slots 1 to 4 and -8 for slots 5 to 8.
                GameObject slot = Make("Slot" + (i + 1), new Vector3(-6.75f + 4.5f * (i % 4), 0f, -5f - 3f * (i / 4)), Vector3.one, null);
                // Each slot's children are made in this order: the shelf (holding its board and
                // label), the door and the lock.
                GameObject shelf = Shape("Shelf" + (i + 1), slot.transform.position, Vector3.one, slot.transform);
                Shape("ShelfBoard" + (i + 1), slot.transform.position, Vector3.one, shelf.transform);
                Shape("ShelfLabel" + (i + 1), slot.transform.position, Vector3.one, shelf.transform);
                // Shelves start hidden, and doors start shown only where i >= 4, that is, on slots
                // 5 to 8.
                shelf.SetActive(false);
                Shape("Door" + (i + 1), slot.transform.position, Vector3.one, slot.transform).SetActive(i >= 4);
                Shape("Lock" + (i + 1), slot.transform.position, Vector3.one, slot.transform);
                game.oInventorySlots[i] = slot;
            }
            game.tButtonClearInventory = Button("ClearInventoryButton", new Vector3(6f, 0.5f, -10f), new Vector3(2f, 0.5f, 1f), null);
            game.TextInventoryGold = Text("InventoryGold", new Vector3(-3f, 0.1f, -10.5f), null);
            game.TextInventoryPowerLevel = Text("InventoryPowerLevel", new Vector3(0f, 0.1f, -10.5f), null);
            game.TPanelSpotInventoryGold = game.TextInventoryGold.transform;
            game.TPanelSpotInventoryPowerLevel = game.TextInventoryPowerLevel.transform;
            game.textProgressXPInventory = Text("InventoryXP", new Vector3(3f, 0.1f, -10.5f), null);
            game.tProgressBarXPInventory = Shape("InventoryXPBar", new Vector3(3f, 0.1f, -11f), new Vector3(0f, 0.2f, 0.1f), null).transform;

            // Only the grinder sound sits at the grinder; the other four sit at the origin. The t
            // fields below are just those sound objects' transforms.
            game.audioSourceGrinder = Sound("GrinderSound", grinder.position);
            game.audioSourceClick = Sound("ClickSound", Vector3.zero);
            game.audioSourceTabletPick = Sound("TabletPickSound", Vector3.zero);
            game.audioSourceGoldGrab = Sound("GoldGrabSound", Vector3.zero);
            game.audioSourceLootBoxDrop = Sound("LootBoxDropSound", Vector3.zero);
            game.tClick = game.audioSourceClick.transform;
            game.tTabletPick = game.audioSourceTabletPick.transform;
            game.tGoldGrab = game.audioSourceGoldGrab.transform;
            game.tLootBoxDrop = game.audioSourceLootBoxDrop.transform;

            // Prefabs: out of the scene until GAME copies them.
            game.prefabLootBox = new GameObject[GAME.NB_GRADES];
            game.prefabLoot = new GameObject[GAME.NB_GRADES];
            game.textureItemCategory = new Texture[8];
            // Makes one loot box, one loot and one category texture per grade index. Names come
            // from the ItemGrade or ItemCategory value's name, and each item's mesh carries its
            // prefab name, which ShowScreen prints.
            for (int i = 0; i < GAME.NB_GRADES; i++)
            {
                GameObject box = Item("LootBox" + (ItemGrade)i, "LootBox", "LootBox", Vector3.one);
                LootBoxInit init = box.AddComponent<LootBoxInit>();
                // The lid sits 0.4 above the box centre and the bottom 0.4 below, each 0.2 thick.
                // The loot spawn point is 1.2 in front of the box, towards the camera.
                init.TLid = Shape("Lid", new Vector3(0f, 0.4f, 0f), new Vector3(1f, 0.2f, 1f), box.transform).transform;
                init.TBottom = Shape("Bottom", new Vector3(0f, -0.4f, 0f), new Vector3(1f, 0.2f, 1f), box.transform).transform;
                init.TLootSpawnPoint = Make("LootSpawnPoint", new Vector3(0f, 0f, -1.2f), Vector3.one, box.transform).transform;
                game.prefabLootBox[i] = box;

                GameObject loot = Item("Loot" + (ItemGrade)i, "Loot", "Loot", new Vector3(0.6f, 0.8f, 0.1f));
                // The title text alone is shrunk to 0.005 in x and y.
                Text("Title", new Vector3(0f, 0.3f, -0.6f), loot.transform).transform.localScale = new Vector3(0.005f, 0.005f, 1f);
                Text("Grade", new Vector3(0f, 0f, -0.6f), loot.transform);
                Text("Bonuses", new Vector3(0f, -0.3f, -0.6f), loot.transform);
                game.prefabLoot[i] = loot;
                game.textureItemCategory[i] = new Texture { name = "Category" + (ItemCategory)i };
            }
            game.prefabDecorative = new GameObject[5];
            for (int i = 0; i < 5; i++)
            {
                // Coins grow with i: i = 0 gives 0.25 × 0.25 and i = 4 gives 0.45 × 0.45, all 0.05
                // thick. Each coin swaps its box collider for a mesh collider.
                GameObject coin = Item("Coin" + i, "Decorative", "ItemDecorative", new Vector3(0.25f + 0.05f * i, 0.25f + 0.05f * i, 0.05f));
                Object.Destroy(coin.GetComponent<BoxCollider>());
                coin.AddComponent<MeshCollider>();
                game.prefabDecorative[i] = coin;
            }
            // The floating text keeps its TextMesh on the item root itself, with a backing shape
            // as its child, so Texts reads the root's text first.
            GameObject text = Item("FloatingText", "TextWithPhysics", "TextWithPhysics", new Vector3(0.1f, 0.1f, 0.1f));
            text.AddComponent<TextMesh>();
            Shape("TextBack", Vector3.zero, Vector3.one, text.transform);
            game.prefabTextWithPhysics = text;
            // Built from Box rather than Item, so the improvement button has no Rigidbody. Its tag
            // and layer are set by hand, as Button would set them, and its collider is widened to
            // 1.2 × 1.2 × 0.2. Its children are Cost, Icon, and Bonus holding Label.
            GameObject improvement = Player.Prefab(Box("ImprovementButton", Vector3.zero, Vector3.one, null));
            improvement.GetComponent<BoxCollider>().size = new Vector3(1.2f, 1.2f, 0.2f);
            improvement.tag = "Button";
            improvement.layer = LayerMask.NameToLayer("Button");
            Text("Cost", new Vector3(0f, 0.4f, -0.2f), improvement.transform);
            Make("Icon", Vector3.zero, Vector3.one, improvement.transform);
            Text("Label", new Vector3(0f, -0.2f, -0.2f), Make("Bonus", Vector3.zero, Vector3.one, improvement.transform).transform);
            game.prefabButtonImprovements = improvement;
            // The kill-blast prefab is a particle effect carrying a SelfDestruct.
            game.PrefabVFXKillBlast = Player.Prefab(Effect("KillBlast", Vector3.zero, null).gameObject);
            game.PrefabVFXKillBlast.AddComponent<SelfDestruct>();

            goGame.SetActive(true);
            return game;
        }

        private static GameObject Make(string name, Vector3 position, Vector3 scale, Transform parent)
        {
            GameObject go = new GameObject(name);
            // The object is parented first with worldPositionStays false, and its position is then
            // set in world space. Callers therefore pass world coordinates even for children,
            // while scale stays local to the parent.
            go.transform.SetParent(parent, false);
            go.transform.position = position;
            go.transform.localScale = scale;
            return go;
        }

        private static GameObject Shape(string name, Vector3 position, Vector3 scale, Transform parent)
        {
            GameObject go = Make(name, position, scale, parent);
            // Each shape gets its own new Mesh, so Item can rename one prefab's mesh without
            // touching any other.
            go.AddComponent<MeshFilter>().mesh = new Mesh();
            go.AddComponent<MeshRenderer>();
            return go;
        }

        private static GameObject Box(string name, Vector3 position, Vector3 scale, Transform parent)
        {
            GameObject go = Shape(name, position, scale, parent);
            go.AddComponent<BoxCollider>();
            return go;
        }

        private static Transform Button(string name, Vector3 position, Vector3 scale, Transform parent)
        {
            GameObject go = Box(name, position, scale, parent);
            go.tag = "Button";
            go.layer = LayerMask.NameToLayer("Button");
            return go.transform;
        }

        private static TextMesh Text(string name, Vector3 position, Transform parent)
        {
            // Unlike Shape, a text gets a renderer but no MeshFilter.
            GameObject go = Make(name, position, Vector3.one, parent);
            go.AddComponent<MeshRenderer>();
            return go.AddComponent<TextMesh>();
        }

        private static Transform Zone(string name, Vector3 position, Vector3 scale, TriggerType type)
        {
            GameObject go = Make(name, position, scale, null);
            // The collider is a trigger, and the Trigger component carries the zone's type.
            go.AddComponent<BoxCollider>().isTrigger = true;
            go.AddComponent<Trigger>().triggerType = type;
            return go.transform;
        }

        private static Transform Effect(string name, Vector3 position, Transform parent)
        {
            GameObject go = Make(name, position, Vector3.one, parent);
            go.AddComponent<ParticleSystem>();
            return go.transform;
        }

        private static AudioSource Sound(string name, Vector3 position)
        {
            return Make(name, position, Vector3.one, null).AddComponent<AudioSource>();
        }

        /// <summary>
        /// A prefab for an item: its tag and layer, a box, a renderer and a Rigidbody on the root.
        /// </summary>
        private static GameObject Item(string name, string tag, string layer, Vector3 scale)
        {
            // The prefab is a Box at the origin. NameToLayer works here only because Build copied
            // the layer names first.
            GameObject go = Player.Prefab(Box(name, Vector3.zero, scale, null));
            go.tag = tag;
            go.layer = LayerMask.NameToLayer(layer);
            go.AddComponent<Rigidbody>();
            go.GetComponent<MeshFilter>().mesh.name = name;
            return go;
        }

        /// <summary>
        /// An option bar: child 0 is the button that spans the slider, child 1 the fill whose
        /// child 0 is coloured.
        /// </summary>
        private static Transform Option(string name, float y, float value)
        {
            Transform bar = Make("Option" + name, new Vector3(-8f, y, 12f), Vector3.one, null).transform;
            Button("Option" + name + "Button", bar.position, new Vector3(3.5f, 0.6f, 0.2f), bar);
            // The fill sits 0.2 in front of the bar. Its x scale, the option's value, is set after
            // the coloured child exists, so that child keeps its own unit scale and takes its
            // width from the fill.
            GameObject fill = Make("Option" + name + "Fill", bar.position + new Vector3(0f, 0f, -0.2f), Vector3.one, bar);
            Shape("Option" + name + "FillBar", fill.transform.position, Vector3.one, fill.transform);
            fill.transform.localScale = new Vector3(value, 0.5f, 0.1f);
            return bar;
        }
    }
}
