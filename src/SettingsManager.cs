/*
 * Holds the game's tunable numbers as static fields that tanks, crates and shots read directly. At
 * Awake it overrides them from settings.txt in Application.dataPath. If the file is missing, it is
 * written out with the current defaults instead, so the first run produces an editable template.
 * Scripts that read these values in their own Awake may run first and see only the built-in
 * defaults.
 */
using UnityEngine;
using System.IO;

public class SettingsManager : MonoBehaviour
{
    // stats default do tanque
    public static float tankInitialLife = 100;
    public static float tankSpeed = 3.5f;
    public static float tankFireRate = 0.5f;
    public static float tankEnemyPerceptionRadius = 30f;
    public static float tankInitialFuel = 500;
    public static float tankMaxFuel = 500;
    public static float tankFuelConsumptionPerSecond = 1.0f;
    public static int tankInitialAmmo = 0;
    public static int tankMaxAmmo = 10;

    // stats defaults do projétil
    public static float shotSpeed = 20f;
    public static float shotDamage = 10f;
    /// <summary>
    /// Tanks closer than this to a shot's landing point take damage, both from the shot itself and
    /// from any ammo crate it sets off.
    /// </summary>
    public static float shotDamageRadius = 12f;

    // pontuação
    public static int scorePerHit = 1;
    public static int scorePerTankDestroyed = 1;

    // configurações da caixa de fuel
    public static float fuelCratePerception = 15f;
    /// <summary>
    /// This value is handed to TankManager when a tank picks up the crate; the perception value is
    /// the distance at which tanks are told where the crate is.
    /// </summary>
    public static float fuelCrateValue = 200f;

    // configurações da caixa de municao
    public static float ammoCratePerception = 15f;
    public static int ammoCrateValue = 5;
    /// <summary>
    /// Damage dealt to each tank within shotDamageRadius when a shot lands within 2 units of an
    /// ammo crate.
    /// </summary>
    public static float ammoCrateDamageWhenExploded = 30f;

    // configurações da caixa de mina
    public static float mineCratePerception = 10f;
    public static float mineCrateValue = 20f;

    private void Awake()
    {
        // Reading in Awake means Start methods, such as Consumable's, already see the values from
        // the file.
        ReadDataFromFile();
    }

    private void ReadDataFromFile()
    {
        // Application.dataPath points to a different folder in the editor than in a built player.
        if (!File.Exists(Path.Combine(Application.dataPath, "settings.txt")))
        {
            CreateFile();
            // Nothing is read back after creating the file, since it holds exactly the current
            // values.
            return;
        }

        string[] lines = File.ReadAllLines(Path.Combine(Application.dataPath, "settings.txt"));
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i] != "")
            {
                // Every space is removed, so "tankSpeed = 4.5" and "tankSpeed=4.5" read the same;
                // tabs are not removed.
                lines[i] = lines[i].Replace(" ", string.Empty);

                string[] splitIndex = lines[i].Split('=');
                float number;
                // Lines without exactly one '=', or whose value is not a number, are skipped so the
                // default stays; unknown keys are ignored.
                if (splitIndex.Length == 2 && float.TryParse(splitIndex[1], out number))
                {
                    // Keys are matched case-sensitively, and each has its own check, so a key that
                    // appears twice keeps its last value.
                    if (splitIndex[0] == "tankInitialLife")
                        float.TryParse(splitIndex[1], out tankInitialLife);
                    if (splitIndex[0] == "tankSpeed")
                        float.TryParse(splitIndex[1], out tankSpeed);
                    if (splitIndex[0] == "tankFireRate")
                        float.TryParse(splitIndex[1], out tankFireRate);
                    if (splitIndex[0] == "tankEnemyPerceptionRadius")
                        float.TryParse(splitIndex[1], out tankEnemyPerceptionRadius);
                    if (splitIndex[0] == "tankInitialFuel")
                        float.TryParse(splitIndex[1], out tankInitialFuel);
                    if (splitIndex[0] == "tankMaxFuel")
                        float.TryParse(splitIndex[1], out tankMaxFuel);
                    if (splitIndex[0] == "tankFuelConsumptionPerSecond")
                        float.TryParse(splitIndex[1], out tankFuelConsumptionPerSecond);
                    // Integer keys parse the text again as int: "tankMaxAmmo=12" sets 12, but
                    // "tankMaxAmmo=12.5" passes the float check above and then sets the field to
                    // 0, since a failed TryParse writes zero.
                    if (splitIndex[0] == "tankInitialAmmo")
                        int.TryParse(splitIndex[1], out tankInitialAmmo);
                    if (splitIndex[0] == "tankMaxAmmo")
                        int.TryParse(splitIndex[1], out tankMaxAmmo);

                    if (splitIndex[0] == "shotSpeed")
                        float.TryParse(splitIndex[1], out shotSpeed);
                    if (splitIndex[0] == "shotDamage")
                        float.TryParse(splitIndex[1], out shotDamage);
                    if (splitIndex[0] == "shotDamageRadius")
                        float.TryParse(splitIndex[1], out shotDamageRadius);

                    if (splitIndex[0] == "scorePerHit")
                        int.TryParse(splitIndex[1], out scorePerHit);
                    if (splitIndex[0] == "scorePerTankDestroyed")
                        int.TryParse(splitIndex[1], out scorePerTankDestroyed);

                    if (splitIndex[0] == "fuelCratePerception")
                        float.TryParse(splitIndex[1], out fuelCratePerception);
                    if (splitIndex[0] == "fuelCrateValue")
                        float.TryParse(splitIndex[1], out fuelCrateValue);

                    if (splitIndex[0] == "ammoCratePerception")
                        float.TryParse(splitIndex[1], out ammoCratePerception);
                    if (splitIndex[0] == "ammoCrateValue")
                        int.TryParse(splitIndex[1], out ammoCrateValue);
                    if (splitIndex[0] == "ammoCrateDamageWhenExploded")
                        float.TryParse(splitIndex[1], out ammoCrateDamageWhenExploded);

                    if (splitIndex[0] == "mineCratePerception")
                        float.TryParse(splitIndex[1], out mineCratePerception);
                    if (splitIndex[0] == "mineCrateValue")
                        float.TryParse(splitIndex[1], out mineCrateValue);
                }
            }
        }
    }

    private void CreateFile()
    {
        Debug.Log("Criando arquivo settings.txt");

        // FileMode.Create creates the file or overwrites an existing one; this runs only when the
        // file was not found.
        using (FileStream fileStream = new FileStream(Path.Combine(Application.dataPath, "settings.txt"), FileMode.Create, FileAccess.Write, FileShare.Write))
        {
            using (StreamWriter sw = new StreamWriter(fileStream, System.Text.Encoding.UTF8))
            {
                // Floats are written with two decimals, such as "tankSpeed = 3.50", and ints
                // plainly. Writing and reading both use the current culture, so the file reads
                // back correctly on the machine that wrote it.
                sw.WriteLine("tankInitialLife = " + tankInitialLife.ToString("0.00"));
                sw.WriteLine("tankSpeed = " + tankSpeed.ToString("0.00"));
                sw.WriteLine("tankFireRate = " + tankFireRate.ToString("0.00"));
                sw.WriteLine("tankEnemyPerceptionRadius = " + tankEnemyPerceptionRadius.ToString("0.00"));
                sw.WriteLine("tankInitialFuel = " + tankInitialFuel.ToString("0.00"));
                sw.WriteLine("tankMaxFuel = " + tankMaxFuel.ToString("0.00"));
                sw.WriteLine("tankFuelConsumptionPerSecond = " + tankFuelConsumptionPerSecond.ToString("0.00"));
                sw.WriteLine("tankInitialAmmo = " + tankInitialAmmo);
                sw.WriteLine("tankMaxAmmo = " + tankMaxAmmo);
                // Blank lines separate the groups and are skipped when reading.
                sw.WriteLine("");

                sw.WriteLine("shotSpeed = " + shotSpeed.ToString("0.00"));
                sw.WriteLine("shotDamage = " + shotDamage.ToString("0.00"));
                sw.WriteLine("shotDamageRadius = " + shotDamageRadius.ToString("0.00"));
                sw.WriteLine("");

                sw.WriteLine("scorePerHit = " + scorePerHit);
                sw.WriteLine("scorePerTankDestroyed = " + scorePerTankDestroyed);
                sw.WriteLine("");

                sw.WriteLine("fuelCratePerception = " + fuelCratePerception.ToString("0.00"));
                sw.WriteLine("fuelCrateValue = " + fuelCrateValue.ToString("0.00"));
                sw.WriteLine("");

                sw.WriteLine("ammoCratePerception = " + ammoCratePerception.ToString("0.00"));
                sw.WriteLine("ammoCrateValue = " + ammoCrateValue);
                sw.WriteLine("ammoCrateDamageWhenExploded = " + ammoCrateDamageWhenExploded.ToString("0.00"));
                sw.WriteLine("");

                sw.WriteLine("mineCratePerception = " + mineCratePerception.ToString("0.00"));
                sw.WriteLine("mineCrateValue = " + mineCrateValue.ToString("0.00"));
            }
        }
    }
}
