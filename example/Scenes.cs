/*
 * Register puts the two builders into Engine.scenes by index. Each builder creates GameObjects,
 * adds components and fills their fields directly. BuildGame makes the camera first, then the
 * ObjectReferences object that every part is handed through objrefs, then the settings canvas. It
 * then builds the menu and match trees, which each receive the other's root object. Templates for
 * units, cards, spells, flags, chests, clouds and particle effects are made as loose objects and
 * given to Engine.Prefab rather than placed under a root. The helpers at the end create named
 * children, texts, clips, materials and curves, and Make is the one place a child is parented.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AI;
using TMPro;
using Cinemachine;
using BeautifulTransitions.Scripts.Transitions.Components.GameObject;

/// <summary>
/// Builds in code the two scenes the game expects, wired as the editor would: scene 0 loads, scene
/// 1 holds the menu and the match. Every piece of art is a blank placeholder.
/// </summary>
public static class Scenes
{
    // Layers of the ground, the units and the strongholds, as GameCanvas's masks see them.
    public const int maplayer = 8, unitslayer = 9, strongholdslayer = 10;
    /// <summary>
    /// One count sizes refs.emotes, the shop's emote buttons and the match's emote buttons and
    /// particles, so an emote index means the same slot in all four arrays.
    /// </summary>
    public const int emotecount = 6;

    // Music and sound indexes as AudioManager's callers play them.
    static string[] musicnames = { "menu", "battle1", "battle2", "win", "lose", "cards", "shop", "searching" };
    /// <summary>
    /// As with musicnames, a clip's index is its position here, for example sfx 4 is the clip named
    /// energy; inserting or removing a name shifts every later index.
    /// </summary>
    static string[] sfxnames = { "spell", "error", "sfx2", "sfx3", "energy", "sfx5", "sfx6", "card", "sfx8", "sfx9", "upgrade", "emote" };

    /// <summary>
    /// Program.Main calls this before Engine.LoadScene(0). Slot 0 builds the loading scene and slot
    /// 1 the game.
    /// </summary>
    public static void Register()
    {
        Engine.scenes[0] = BuildLoading;
        Engine.scenes[1] = BuildGame;
    }

    static void BuildLoading()
    {
        // Tagged MainCamera so a lookup of the main camera by tag finds it.
        Make("Main Camera", null).AddComponent<Camera>().gameObject.tag = "MainCamera";
        // The bar starts with zero width on x, its empty state.
        Make("LoadingBar", null).transform.localScale = new Vector3(0, 1, 1);
        Make("Loading", null).AddComponent<Loading>();
    }

    static void BuildGame()
    {
        GameObject camera = Make("Main Camera", null);
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 30, -12);

        GameObject refsgo = Make("ObjectReferences", null);
        refsgo.tag = "ObjectReferences";
        // Every part built below gets this same ObjectReferences through its objrefs field, and
        // the fields filled here are how those parts reach one another.
        ObjectReferences refs = refsgo.AddComponent<ObjectReferences>();
        refs.audiomanager = refsgo.AddComponent<AudioManager>();
        refsgo.AddComponent<AudioSource>();
        refs.audiomanager.musicclips = Clips(musicnames);
        refs.audiomanager.sfxclips = Clips(sfxnames);
        refs.lestatnetworking = refsgo.AddComponent<TalvizoNetworking>();
        refs.lestatnetworking.objrefs = refs;
        refsgo.AddComponent<CompleteProject.Purchaser>().objrefs = refs;
        refsgo.AddComponent<CinemachineImpulseSource>();
        // Thirty models, each a separate prefab named UnitModel0 to UnitModel29; this length alone
        // sizes refs.unitmodels.
        refs.unitmodels = new GameObject[30];
        for (int i = 0; i < refs.unitmodels.Length; i++)
        {
            refs.unitmodels[i] = UnitModel(i);
        }
        refs.equipmats = Materials("Equipment", 16);
        refs.spellmats = Materials("Spell", 7);
        // Three materials in the order Left (blue), Right (red), Neutral (grey).
        refs.teammats = new Material[] { Mat("Left", new Color(0.2f, 0.4f, 1f)), Mat("Right", new Color(1f, 0.25f, 0.2f)), Mat("Neutral", new Color(0.6f, 0.6f, 0.6f)) };
        refs.emotes = new Sprite[emotecount];
        for (int i = 0; i < emotecount; i++)
        {
            // Sprites are named Emote0 to Emote5 after their index.
            refs.emotes[i] = Named(new Sprite(), "Emote" + i);
        }

        GameObject settings = Make("SettingsCanvas", null);
        refs.settingscanvas = settings.AddComponent<SettingsCanvas>();
        refs.settingscanvas.objrefs = refs;
        refs.settingscanvas.musicvolumetext = Text<TextMeshProUGUI>("MusicVolume", settings);
        refs.settingscanvas.sfxvolumetext = Text<TextMeshProUGUI>("SfxVolume", settings);
        // Deactivated only after its fields are wired, so the canvas starts hidden with its
        // references in place.
        settings.SetActive(false);

        GameObject game = Make("Game", null);
        // Both roots exist before either is built, because the menu keeps the game root and the
        // match canvas keeps the menu root.
        GameObject menu = Make("MainMenuCanvas", null);
        refs.mainmenucanvas = BuildMenu(menu, game, refs);
        BuildMatch(game, menu, refs);
        // The scene opens on the menu; the match tree under Game stays inactive until something
        // turns it on.
        game.SetActive(false);
    }

    static MainMenu BuildMenu(GameObject menu, GameObject game, ObjectReferences refs)
    {
        MainMenu mm = menu.AddComponent<MainMenu>();
        mm.mainmenugo = menu;
        mm.gamego = game;
        mm.objrefs = refs;
        // The three virtual cameras are empty objects; no Cinemachine component is added to them.
        mm.vccambattle = Make("VirtualCameraBattle", menu);
        mm.vccamcards = Make("VirtualCameraCards", menu);
        mm.vccamshop = Make("VirtualCameraShop", menu);
        mm.buttonbattle = TabButton("BattleButton", menu);
        mm.buttoncards = TabButton("CardsButton", menu);
        mm.buttonshop = TabButton("ShopButton", menu);
        mm.goldtext = Text<TextMeshProUGUI>("Gold", menu);
        mm.diamondstext = Text<TextMeshProUGUI>("Diamonds", menu);
        mm.leveltext = Text<TextMeshProUGUI>("Level", menu);
        mm.experiencetext = Text<TextMeshProUGUI>("Experience", menu);
        mm.levelimagescale = Make("ExperienceBar", menu);
        mm.mstatustext = Text<TextMeshProUGUI>("Status", menu);

        mm.chestPrefab = ChestPrefab();
        // Four chest slots, ChestButton0 to ChestButton3, each an empty child of the menu.
        mm.chestbuttons = new Transform[4];
        for (int i = 0; i < mm.chestbuttons.Length; i++)
        {
            mm.chestbuttons[i] = Make("ChestButton" + i, menu).transform;
        }

        mm.searchingopponent = Make("SearchingOpponent", menu);
        mm.startmatchtimetext = Text<TextMeshProUGUI>("SearchTime", mm.searchingopponent);
        mm.startmatchestimatedtimetext = Text<TextMeshProUGUI>("EstimatedTime", mm.searchingopponent);

        // The shop
        GameObject shop = Make("Shop", menu);
        mm.shopscrollrect = shop.AddComponent<ScrollRect>();
        mm.diamondsbggoanim = Make("DiamondsShop", shop).AddComponent<Animator>();
        mm.goldbggoanim = Make("GoldShop", shop).AddComponent<Animator>();
        // Texts appends the index to the name, so this gives ExclusiveChestPrice0 to
        // ExclusiveChestPrice2, and likewise for each list of three.
        mm.excchestpricetexts = Texts<TextMeshProUGUI>("ExclusiveChestPrice", 3, shop);
        mm.goldpricetexts = Texts<TextMeshProUGUI>("GoldPrice", 3, shop);
        mm.goldamounttexts = Texts<TextMeshProUGUI>("GoldAmount", 3, shop);
        mm.goldbonustexts = Texts<TextMeshProUGUI>("GoldBonus", 3, shop);
        // The two diamond lists use TextMeshPro, not TextMeshProUGUI like the gold lists, as their
        // fields' types require.
        mm.diamondamounttexts = Texts<TextMeshPro>("DiamondAmount", 3, shop);
        mm.diamondbonustexts = Texts<TextMeshPro>("DiamondBonus", 3, shop);
        mm.emotesBs = new Button[emotecount];
        for (int i = 0; i < emotecount; i++)
        {
            mm.emotesBs[i] = ButtonOn("EmoteButton" + i, shop);
            // Each emote button gets the chain EmoteButton{i}/PriceDiamondsText/DiamondIcon; the
            // text is a component, the icon only an empty child.
            Make("DiamondIcon", Text<TextMeshProUGUI>("PriceDiamondsText", mm.emotesBs[i].gameObject).gameObject);
        }

        // The cards
        GameObject cards = Make("Cards", menu);
        mm.cardscrollrect = cards.AddComponent<ScrollRect>();
        mm.cardscontent = Make("CardsContent", cards);
        mm.deckselections = new Transform[4];
        for (int i = 0; i < mm.deckselections.Length; i++)
        {
            mm.deckselections[i] = Make("DeckSelection" + (i + 1), cards).transform;
            // Selections are numbered from 1 and spaced 100 apart: x is -150, -50, 50 and 150, all
            // at y 300.
            mm.deckselections[i].localPosition = new Vector3(-150 + 100 * i, 300, 0);
        }
        mm.selecteddeckmarker = Make("SelectedDeckMarker", cards).transform;
        // Eleven deck slots, each a button under CardsContent named DeckCard0 to DeckCard10.
        mm.deckcards = new Transform[11];
        for (int i = 0; i < mm.deckcards.Length; i++)
        {
            mm.deckcards[i] = ButtonOn("DeckCard" + i, mm.cardscontent).transform;
        }
        mm.ownedcards = Make("OwnedCards", mm.cardscontent).transform;
        // Created without a parent, unlike Make's children, and then given to Engine.Prefab, as
        // every template in this file is.
        mm.cardbuttonPrefab = new GameObject("CardButton");
        mm.cardbuttonPrefab.AddComponent<Image>();
        mm.cardbuttonPrefab.AddComponent<Button>();
        Engine.Prefab(mm.cardbuttonPrefab);
        mm.selectedcardcanvas = Make("SelectedCardCanvas", menu);
        mm.scnametext = Text<TextMeshProUGUI>("CardName", mm.selectedcardcanvas);
        mm.scleveltext = Text<TextMeshProUGUI>("CardLevel", mm.selectedcardcanvas);
        mm.scdescriptiontext = Text<TextMeshProUGUI>("CardDescription", mm.selectedcardcanvas);
        mm.scdamagetext = Text<TextMeshProUGUI>("CardDamage", mm.selectedcardcanvas);
        mm.schealthtext = Text<TextMeshProUGUI>("CardHealth", mm.selectedcardcanvas);
        mm.scattackspeedtext = Text<TextMeshProUGUI>("CardAttackSpeed", mm.selectedcardcanvas);
        mm.scspeedtext = Text<TextMeshProUGUI>("CardSpeed", mm.selectedcardcanvas);
        mm.scgoldamounttext = Text<TextMeshProUGUI>("UpgradeGold", mm.selectedcardcanvas);
        mm.sccardsamounttext = Text<TextMeshProUGUI>("UpgradeCards", mm.selectedcardcanvas);
        mm.scupgradebutton = Make("UpgradeButton", mm.selectedcardcanvas);
        mm.addtodeckbutton = Make("AddToDeckButton", mm.selectedcardcanvas);

        // The goods screen and its chest
        mm.goodscanvas = Make("GoodsCanvas", menu);
        GoodsCanvas goods = mm.goodscanvas.AddComponent<GoodsCanvas>();
        goods.objrefs = refs;
        goods.goodstext = Text<TextMeshProUGUI>("Goods", mm.goodscanvas);
        GameObject opengo = Make("ChestToOpen", mm.goodscanvas);
        goods.chesttoopen = opengo.AddComponent<ChestToOpen>();
        // Models, lids and land colours are three parallel arrays of nine: index i holds
        // GoodsModel{i+1}, its child Lid and a white colour.
        goods.chesttoopen.chestmodels = new GameObject[9];
        goods.chesttoopen.chestlids = new GameObject[9];
        goods.chesttoopen.landparticlescolors = new Color[9];
        for (int i = 0; i < 9; i++)
        {
            goods.chesttoopen.chestmodels[i] = Make("GoodsModel" + (i + 1), opengo);
            goods.chesttoopen.chestlids[i] = Make("Lid", goods.chesttoopen.chestmodels[i]);
            goods.chesttoopen.landparticlescolors[i] = Color.white;
        }
        goods.chesttoopen.landparticles = Particles("LandParticles", opengo);
        // Nested under LandParticles, so playing that system with its children starts this one as
        // well.
        Particles("LandParticlesInner", goods.chesttoopen.landparticles.gameObject);
        goods.chesttoopen.rayparticles = Particles("RayParticles", opengo);
        goods.chesttoopen.animcuropenlid = Curve();
        goods.chesttoopen.animcurvscale = Curve();
        goods.chesttoopen.animcurvpos = Curve();
        goods.chesttoopen.chestlandaudio = Clip("chestland");

        GameObject confirm = Make("BuyConfirmationCanvas", menu);
        confirm.AddComponent<ConfirmationCanvas>().objrefs = refs;
        // The menu keeps the canvas object; the ConfirmationCanvas component on it is reached only
        // through that object.
        mm.buyconfirmationcanvas = confirm;

        CloudHandler clouds = Make("Clouds", menu).AddComponent<CloudHandler>();
        // Two cloud templates, each a Cloud component with an empty CloudShape child.
        clouds.cloudPrefabs = new GameObject[2];
        for (int i = 0; i < clouds.cloudPrefabs.Length; i++)
        {
            clouds.cloudPrefabs[i] = new GameObject("Cloud");
            clouds.cloudPrefabs[i].AddComponent<Cloud>();
            Make("CloudShape", clouds.cloudPrefabs[i]);
            Engine.Prefab(clouds.cloudPrefabs[i]);
        }
        return mm;
    }

    static void BuildMatch(GameObject game, GameObject menu, ObjectReferences refs)
    {
        // The manager comes first, so a match is set up before its canvas deals cards.
        GameObject gmgo = Make("GameManager", game);
        AudioSource clock = gmgo.AddComponent<AudioSource>();
        // The clock clip lasts 5 seconds, like every clip made by Clip.
        clock.clip = Clip("clock");
        GameManager gm = gmgo.AddComponent<GameManager>();
        refs.gamemanager = gm;
        gm.objrefs = refs;
        gm.ai = gmgo.AddComponent<AI>();
        gm.ai.objrefs = refs;
        gm.vcgamel = Make("VirtualCameraLeft", game);
        gm.vcgamer = Make("VirtualCameraRight", game);
        gm.bonusmanatextPrefab = new GameObject("BonusMana");
        gm.bonusmanatextPrefab.AddComponent<TextMeshPro>();
        gm.bonusmanatextPrefab.AddComponent<BonusMana>();
        Engine.Prefab(gm.bonusmanatextPrefab);

        // Two castles, then the strongholds between them.
        Vector3[] places = { new Vector3(-16, 0, 0), new Vector3(16, 0, 0), new Vector3(-8, 0, 5), new Vector3(-8, 0, -5), new Vector3(0, 0, 0), new Vector3(8, 0, 5), new Vector3(8, 0, -5) };
        // One capture particle template is shared by all seven strongholds.
        GameObject captureparticles = new GameObject("CaptureParticles");
        captureparticles.AddComponent<ParticleSystem>();
        Engine.Prefab(captureparticles);
        gm.strongholds = new GameObject[places.Length];
        for (int i = 0; i < places.Length; i++)
        {
            // Index 0 and 1 are the castles at x -16 and 16. Indexes 2 to 6 are named Stronghold1
            // to Stronghold5 through i - 1, so the one at (0, 0, 0), index 4, is Stronghold3.
            GameObject sh = Make(i == 0 ? "CastleLeft" : i == 1 ? "CastleRight" : "Stronghold" + (i - 1), game);
            sh.tag = "Stronghold";
            sh.layer = strongholdslayer;
            sh.transform.position = places[i];
            BoxCollider box = sh.AddComponent<BoxCollider>();
            // A trigger box 4 by 2 by 4 around the position. The stronghold at the origin spans x
            // -2 to 2, so a unit's 1-wide box centred at x 2.4 (1.9 to 2.9) overlaps it.
            box.size = new Vector3(4, 2, 4);
            box.isTrigger = true;
            Stronghold s = sh.AddComponent<Stronghold>();
            // Castles belong to their side from the start and cannot be captured; the five others
            // start neutral and capturable.
            s.defaultteam = i == 0 ? Team.TeamType.Left : i == 1 ? Team.TeamType.Right : Team.TeamType.Neutral;
            s.capturable = i > 1;
            s.captureparticlesPrefab = captureparticles;
            s.capturesound = Clip("capture");
            Ring(sh);
            gm.strongholds[i] = sh;
        }

        GameObject ground = Make("Ground", game);
        ground.tag = "Map";
        ground.layer = maplayer;
        // A flat box 44 by 24 centred on the origin spans x -22 to 22 and z -12 to 12, enough to
        // hold the castles at x -16 and 16.
        ground.AddComponent<BoxCollider>().size = new Vector3(44, 0, 24);

        GameObject gcgo = Make("GameCanvas", game);
        GameCanvas gc = gcgo.AddComponent<GameCanvas>();
        refs.gamecanvas = gc;
        gc.objrefs = refs;
        gc.mainmenugo = menu;
        gc.castleleft = gm.strongholds[0].transform;
        gc.castleright = gm.strongholds[1].transform;
        // The masks come from the same constants as the layers set above, one bit per layer:
        // maplayer 8 gives 256, unitslayer 9 gives 512, strongholdslayer 10 gives 1024.
        gc.lmmap = 1 << maplayer;
        gc.lmunits = 1 << unitslayer;
        gc.lmshs = 1 << strongholdslayer;
        gc.animcurvenergybars = Curve();
        gc.cardPrefab = CardPrefab();
        gc.unitPrefab = UnitPrefab();
        gc.spellPrefab = SpellPrefab();
        gc.flagPrefab = FlagPrefab();
        gc.sumarker = Make("SelectedUnitMarker", game);

        gc.inmatch = Make("InMatch", gcgo);
        gc.cardshandt = Make("Hand", gc.inmatch).transform;
        // Four empty slots, HandSlot0 to HandSlot3, under the hand.
        for (int i = 0; i < 4; i++)
        {
            Make("HandSlot" + i, gc.cardshandt.gameObject);
        }
        gc.energybars = new GameObject[7];
        for (int i = 0; i < gc.energybars.Length; i++)
        {
            gc.energybars[i] = Make("EnergyBar" + i, gc.inmatch);
            gc.energybars[i].AddComponent<Image>();
        }
        gc.emotesGO = Make("Emotes", gc.inmatch);
        gc.emotesBs = new Button[emotecount];
        gc.emotesparticles = new GameObject[emotecount];
        for (int i = 0; i < emotecount; i++)
        {
            gc.emotesBs[i] = ButtonOn("Emote" + i, gc.emotesGO);
            // Emote particle templates are not parented; index i matches emote button i.
            gc.emotesparticles[i] = new GameObject("EmoteParticles" + i);
            gc.emotesparticles[i].AddComponent<ParticleSystem>();
            Engine.Prefab(gc.emotesparticles[i]);
        }
        gc.opponentnametextingame = Text<TextMeshProUGUI>("OpponentName", gc.inmatch);
        gc.playermanatextingame = Text<TextMeshProUGUI>("PlayerMana", gc.inmatch);
        gc.opponentmanatextingame = Text<TextMeshProUGUI>("OpponentMana", gc.inmatch);
        gc.timelefttext = Text<TextMeshProUGUI>("TimeLeft", gc.inmatch);

        gc.endmatch = Make("EndMatch", gcgo);
        gc.youwintext = Text<TextMeshProUGUI>("Result", gc.endmatch);
        gc.playernametext = Text<TextMeshProUGUI>("ResultPlayerName", gc.endmatch);
        gc.opponentnametext = Text<TextMeshProUGUI>("ResultOpponentName", gc.endmatch);
        gc.playermanatext = Text<TextMeshProUGUI>("ResultPlayerMana", gc.endmatch);
        gc.opponentmanatext = Text<TextMeshProUGUI>("ResultOpponentMana", gc.endmatch);
        gc.goldobtained = Make("GoldObtained", gc.endmatch);
        gc.obtainedgoldtext = Text<TextMeshProUGUI>("ObtainedGold", gc.goldobtained);
        gc.chestobtained = Make("ChestObtained", gc.endmatch).transform;
        gc.exitmatchbutton = Make("ExitMatchButton", gc.endmatch);
        gc.sharebuttonimage = Make("ShareButton", gc.endmatch).AddComponent<Image>();
    }

    /// <summary>
    /// Each model carries the UnitModel tag and an AnimEvents with two footstep clips, footleft
    /// then footright.
    /// </summary>
    static GameObject UnitModel(int i)
    {
        GameObject model = new GameObject("UnitModel" + i);
        model.tag = "UnitModel";
        model.AddComponent<Animator>();
        model.AddComponent<AnimEvents>().footstepsaudio = Clips(new string[] { "footleft", "footright" });
        Engine.Prefab(model);
        return model;
    }

    static GameObject CardPrefab()
    {
        GameObject cardgo = new GameObject("Card");
        Card card = cardgo.AddComponent<Card>();
        // Each renderer gets its own material named after its part, such as CardBackground.
        card.bgr = RendererOn("Background", cardgo, "CardBackground");
        card.bgr2 = RendererOn("Background2", cardgo, "CardBackground2");
        card.center = RendererOn("Center", cardgo, "CardCenter");
        card.idtext = Text<TextMeshPro>("CardId", cardgo);
        card.nametext = Text<TextMeshPro>("CardName", cardgo);
        card.ecosttext = Text<TextMeshPro>("CardCost", cardgo);
        card.leveltext = Text<TextMeshPro>("CardLevel", cardgo);
        card.charm = Make("CharacterModel", cardgo).transform;
        card.equipm = Make("EquipmentModel", cardgo).transform;
        card.spellm = Make("SpellModel", cardgo).transform;
        card.shinyparticles = Make("ShinyParticles", cardgo);
        // The five card textures are blank and told apart only by name.
        card.cardgrey = Named(new Texture(), "CardGrey");
        card.cardgreen = Named(new Texture(), "CardGreen");
        card.cardred = Named(new Texture(), "CardRed");
        card.cardblue = Named(new Texture(), "CardBlue");
        card.cardpurple = Named(new Texture(), "CardPurple");
        Engine.Prefab(cardgo);
        return cardgo;
    }

    static GameObject UnitPrefab()
    {
        GameObject unitgo = new GameObject("Unit");
        unitgo.tag = "Unit";
        unitgo.layer = unitslayer;
        // Units get a solid 1 by 2 by 1 box on unitslayer, which gc.lmunits selects, unlike the
        // trigger boxes of strongholds and spells.
        unitgo.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
        unitgo.AddComponent<NavMeshAgent>().stoppingDistance = 0.2f;
        Unit unit = unitgo.AddComponent<Unit>();
        unit.shinyparticles = Make("ShinyParticles", unitgo);
        unit.spawnparticles = Particles("SpawnParticles", unitgo);
        unit.defeatedparticles = Particles("DefeatedParticles", unitgo);
        Ring(unitgo);
        Engine.Prefab(unitgo);
        return unitgo;
    }

    static GameObject SpellPrefab()
    {
        GameObject spellgo = new GameObject("Spell");
        BoxCollider box = spellgo.AddComponent<BoxCollider>();
        box.size = new Vector3(4, 2, 4);
        box.isTrigger = true;
        Spell spell = spellgo.AddComponent<Spell>();
        // Seven spell effect children, SpellParticles0 to SpellParticles6, all inactive in the
        // template.
        spell.particles = new GameObject[7];
        for (int i = 0; i < spell.particles.Length; i++)
        {
            spell.particles[i] = Make("SpellParticles" + i, spellgo);
            spell.particles[i].SetActive(false);
        }
        Engine.Prefab(spellgo);
        return spellgo;
    }

    static GameObject FlagPrefab()
    {
        GameObject flaggo = new GameObject("Flag");
        Flag flag = flaggo.AddComponent<Flag>();
        flag.objtoscale = Make("FlagCloth", flaggo).transform;
        flag.animcurv = Curve();
        Engine.Prefab(flaggo);
        return flaggo;
    }

    static GameObject ChestPrefab()
    {
        GameObject chestgo = new GameObject("Chest");
        chestgo.tag = "Chest";
        Chest chest = chestgo.AddComponent<Chest>();
        chest.chestsmodels = new GameObject[3];
        chest.chestslids = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            chest.chestsmodels[i] = Make("ChestModel" + (i + 1), chestgo);
            // Each of the three chest models carries a TransitionScale that starts disabled.
            chest.chestsmodels[i].AddComponent<TransitionScale>().enabled = false;
            chest.chestslids[i] = Make("Lid", chest.chestsmodels[i]);
        }
        chest.nonego = Make("EmptySlot", chestgo);
        chest.lockedgo = Make("Locked", chestgo);
        chest.timeforunlocktextlocked = Text<TextMeshProUGUI>("UnlockTime", chest.lockedgo);
        chest.unlockinggo = Make("Unlocking", chestgo);
        chest.timeforunlocktextunlocked = Text<TextMeshProUGUI>("TimeLeftToUnlock", chest.unlockinggo);
        chest.diamondsunlocktext = Text<TextMeshPro>("DiamondsToUnlock", chest.unlockinggo);
        chest.unlockedgo = Make("Unlocked", chestgo);
        chest.animcurvchestscalespawn = Curve();
        Engine.Prefab(chestgo);
        return chestgo;
    }

    // The "Base" ring that shows a stronghold's or a unit's team.
    static void Ring(GameObject owner)
    {
        GameObject ring = Make("Base", owner);
        ring.AddComponent<Renderer>();
        ring.AddComponent<GlowInterval>();
    }

    static GameObject TabButton(string name, GameObject parent)
    {
        GameObject button = Make(name, parent);
        // Tab buttons are plain objects with a Particles child; unlike ButtonOn they get no Button
        // or Image.
        Particles("Particles", button);
        return button;
    }

    static Button ButtonOn(string name, GameObject parent)
    {
        GameObject go = Make(name, parent);
        go.AddComponent<Image>();
        // The Image is added before the Button, and the Button is returned, not its object.
        return go.AddComponent<Button>();
    }

    static ParticleSystem Particles(string name, GameObject parent)
    {
        return Make(name, parent).AddComponent<ParticleSystem>();
    }

    static Renderer RendererOn(string name, GameObject parent, string materialname)
    {
        Renderer r = Make(name, parent).AddComponent<Renderer>();
        r.material = new Material(materialname);
        return r;
    }

    static T Text<T>(string name, GameObject parent) where T : TMP_Text, new()
    {
        return Make(name, parent).AddComponent<T>();
    }

    static T[] Texts<T>(string name, int count, GameObject parent) where T : TMP_Text, new()
    {
        T[] texts = new T[count];
        for (int i = 0; i < count; i++)
        {
            // Names get the index appended, so Texts("GoldPrice", 3, shop) makes GoldPrice0,
            // GoldPrice1 and GoldPrice2.
            texts[i] = Text<T>(name + i, parent);
        }
        return texts;
    }

    static GameObject Make(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        if (parent != null)
        {
            // Passing false keeps the new object's local position, rotation and scale, so it sits
            // at its parent's origin. With a null parent the object stays at the root.
            go.transform.SetParent(parent.transform, false);
        }
        return go;
    }

    static AudioClip Clip(string name)
    {
        AudioClip clip = Named(new AudioClip(), name);
        // Every clip gets the same 5-second length, after which a source playing it once reports
        // that it is no longer playing.
        clip.length = 5;
        return clip;
    }

    static AudioClip[] Clips(string[] names)
    {
        // Array.ConvertAll keeps order, so clip i is named names[i].
        return Array.ConvertAll(names, Clip);
    }

    static Material Mat(string name, Color color)
    {
        Material m = new Material(name);
        m.color = color;
        return m;
    }

    static Material[] Materials(string name, int count)
    {
        Material[] mats = new Material[count];
        for (int i = 0; i < count; i++)
        {
            // All white, named Equipment0, Equipment1 and so on.
            mats[i] = Mat(name + i, Color.white);
        }
        return mats;
    }

    static T Named<T>(T asset, string name) where T : UnityEngine.Object
    {
        asset.name = name;
        return asset;
    }

    // Linear from 0 to 1, for every animation curve.
    static AnimationCurve Curve()
    {
        // A fresh curve on each call, so no two fields share one object; it maps t to t, for
        // example 0.5 to 0.5.
        return AnimationCurve.Linear(0, 0, 1, 1);
    }
}
