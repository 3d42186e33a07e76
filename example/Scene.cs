using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using DigitalRuby.PyroParticles;

/// <summary>
/// Builds in code the scene that the scripts look up: the templates under a root that stays inactive, then the
/// managers, cameras, screens, obstacles and test helpers, wired before their root wakes. Art and sound are
/// blank placeholders.
/// </summary>
public static class Scene
{
    public static void Load(int howMany)
    {
        Engine.Clear();

        GameObject templates = new GameObject("Templates");
        templates.SetActive(false);

        GameObject effect = Make("Effect", templates);
        GameObject explosion = Make("DeathExplosion", templates);
        explosion.AddComponent<AudioSource>();
        explosion.AddComponent<FireConstantBaseScript>();

        TankFireProjectile shot = Make("Shot", templates).AddComponent<TankFireProjectile>();
        shot.hitExplosion = effect;
        shot.hitSound = new AudioClip();

        GameObject tankObject = Make("Tank", templates);
        tankObject.tag = "Tank";
        tankObject.AddComponent<SphereCollider>().radius = 1.5f;
        tankObject.AddComponent<NavMeshAgent>();
        TankManager tank = tankObject.AddComponent<TankManager>();
        tank.tankOptions = new[] { Model("Light", tankObject), Model("Heavy", tankObject) };
        tank.canonBezzelPrefab = effect;
        tank.deathExplosionPrefab = explosion;
        tank.tankFirePrefab = shot;
        tank.deathSound = new AudioClip();
        tank.shotSound = new AudioClip();
        TankCanvasManager canvases = tankObject.AddComponent<TankCanvasManager>();
        canvases.canvasTop = Canvas("CanvasTop", tankObject);
        canvases.canvasPlayer = Canvas("CanvasPlayer", tankObject);

        UILife bar = Make("LifeBar", templates, true).AddComponent<UILife>();
        bar.life = Make("Life", bar.gameObject, true);
        bar.currentLifeImage = bar.life.AddComponent<Image>();
        bar.fuel = Make("Fuel", bar.gameObject, true);
        bar.currentFuelImage = bar.fuel.AddComponent<Image>();
        bar.nameObj = Make("Name", bar.gameObject, true);
        bar.nameText = bar.nameObj.AddComponent<Text>();

        GameObject world = new GameObject("World");
        world.SetActive(false);

        Make("SettingsManager", world).AddComponent<SettingsManager>();
        Make("GameManager", world).AddComponent<GameManager>().tankPrefab = tank;

        ConsumableManager crates = Make("ConsumableManager", world).AddComponent<ConsumableManager>();
        crates.maxAmmoCrates = 3;
        crates.maxFuelCrates = 3;
        crates.maxMineCrates = 3;
        crates.ammoPrefab = Crate("AmmoCrate", templates);
        crates.ammoPrefab.GetComponent<Consumable>().ammo = true;
        crates.fuelPrefab = Crate("FuelCrate", templates);
        crates.fuelPrefab.GetComponent<Consumable>().fuel = true;
        crates.minePrefab = Crate("MineCrate", templates);
        crates.minePrefab.GetComponent<Consumable>().mine = true;

        CameraManager cameras = Make("CameraManager", world).AddComponent<CameraManager>();
        cameras.camera1 = Make("Camera1", world).AddComponent<Camera>();
        cameras.camera1.transform.position = new Vector3(60, 110, 60);
        cameras.camera1.transform.rotation = Quaternion.Euler(90, 0, 0);
        cameras.camera2 = Make("Camera2", world).AddComponent<Camera>();
        cameras.camera2.gameObject.AddComponent<TankCamera>();
        cameras.camera2.gameObject.SetActive(false);

        UIManager ui = Make("UIManager", world).AddComponent<UIManager>();
        GameObject canvas = Make("Canvas", world, true);
        ui.uiInitialization = Make("Initialization", canvas, true);
        ui.portField = Make("portField", ui.uiInitialization, true).AddComponent<InputField>();
        Button("StartServer", ui.uiInitialization, ui.StartServer).text = "Start server";
        ui.uiWaitingPlayers = Make("WaitingPlayers", canvas, true);
        ui.playersFound = Make("PlayersFound", ui.uiWaitingPlayers, true).AddComponent<Text>();
        ui.serverIPText = Make("ServerIP", ui.uiWaitingPlayers, true).AddComponent<Text>();
        Text startGameText = Button("StartGame", ui.uiWaitingPlayers, ui.StartGame);
        startGameText.text = "Start game";
        ui.startGameButton = startGameText.transform.parent.GetComponent<Button>();
        ui.uiMainGame = Make("MainGame", canvas, true);
        ui.showScoresButtonText = Button("Scores", ui.uiMainGame, ui.EnableDisableScores);
        ui.showScoresButtonText.text = "Pontuação";
        ui.showScoresPanel = Make("ScoresPanel", ui.uiMainGame, true);
        ui.showScoresPanel.SetActive(false);
        ui.scoreText = new Text[8];
        for (int i = 0; i < ui.scoreText.Length; i++)
            ui.scoreText[i] = Make("Score" + (i + 1), ui.showScoresPanel, true).AddComponent<Text>();
        ui.endGame = Make("EndGame", canvas, true);
        ui.endGameWinner = Make("Winner", ui.endGame, true).AddComponent<Text>();

        UILifeManager lifeBars = Make("UILifeManager", world).AddComponent<UILifeManager>();
        lifeBars.lifeBarPrefab = bar;
        lifeBars.healthBarParentObject = Make("LifeBars", ui.uiMainGame, true);

        foreach (Vector3 position in new[] { new Vector3(40, 0, 80), new Vector3(80, 0, 40), new Vector3(60, 0, 100) })
        {
            GameObject obstacle = Make("Obstacle", world);
            obstacle.transform.position = position;
            obstacle.AddComponent<SphereCollider>().radius = 4;
            obstacle.AddComponent<StaticObstacles>();
        }

        TestSpawn spawn = Make("TestSpawn", world).AddComponent<TestSpawn>();
        spawn.howMany = howMany;
        spawn.tankPrefab = tank;
        Make("TestMove", world).AddComponent<TestMove>();
        Make("TestFire", world).AddComponent<TestFire>();

        world.SetActive(true);
    }

    static GameObject Make(string name, GameObject parent, bool onScreen = false)
    {
        GameObject made = onScreen ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        made.transform.parent = parent.transform;
        return made;
    }

    /// <summary>
    /// A button calling `click`, with its label's Text.
    /// </summary>
    static Text Button(string name, GameObject parent, System.Action click)
    {
        GameObject button = Make(name, parent, true);
        button.AddComponent<Button>().onClick.AddListener(click);
        return Make(name + "Text", button, true).AddComponent<Text>();
    }

    static TankManager.EachTank Model(string type, GameObject tank)
    {
        TankManager.EachTank model = new TankManager.EachTank();
        model.tankType = type;
        model.tankComplete = Make(type, tank);
        model.turretBase = Make("Turret", model.tankComplete);
        model.turretBase.transform.localPosition = new Vector3(0, 1, 0);
        model.turretPoint = Make("TurretPoint", model.turretBase).transform;
        model.turretPoint.localPosition = new Vector3(0, 0.5f, 2);
        return model;
    }

    static TankCanvasManager.TankCanvas Canvas(string name, GameObject tank)
    {
        TankCanvasManager.TankCanvas canvas = new TankCanvasManager.TankCanvas();
        canvas.canvasObject = Make(name, tank, true);
        canvas.canvasObject.transform.localPosition = new Vector3(0, 4, 0);
        canvas.lifeImage = Make("Life", canvas.canvasObject, true).AddComponent<Image>();
        canvas.fuelImage = Make("Fuel", canvas.canvasObject, true).AddComponent<Image>();
        canvas.nameText = Make("Name", canvas.canvasObject, true).AddComponent<Text>();
        return canvas;
    }

    static GameObject Crate(string name, GameObject templates)
    {
        GameObject crate = Make(name, templates);
        SphereCollider trigger = crate.AddComponent<SphereCollider>();
        trigger.isTrigger = true;
        trigger.radius = 1;
        crate.AddComponent<Consumable>();
        return crate;
    }
}
