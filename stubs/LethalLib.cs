// Stand-in for LethalLib: keeps the registered enemies for the game's spawner.
using System.Collections.Generic;

namespace LethalLib.Modules;

public static class Enemies
{
    public static readonly List<EnemyType> spawnableEnemies = new();

    public static void RegisterEnemy(EnemyType enemy) => spawnableEnemies.Add(enemy);
}
