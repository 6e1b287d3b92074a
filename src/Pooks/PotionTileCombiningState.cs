/*
 * Tile state entered when a potion tile starts combining: Enter casts the entity to PotionTile,
 * records whether the current game mode spawns a new tile on combine, then starts the combine. The
 * other hooks do nothing and messages go unhandled.
 */
using LanteNo;
using UnityEngine;
using Gartetec;

namespace Pooks
{
    public class PotionTileCombiningState : State
    {
        PotionTile tile;

        public PotionTileCombiningState():base()
        {

        }

        public override void Enter(BaseGameEntity entity)
        {
            tile = (PotionTile)entity;

            tile.SpawnNewTile = GameModeManager.Instance.CurrentGameMode.HasSpawnOnCombine();

            tile.OnStartCombine();
        }

        public override void Execute(BaseGameEntity entity)
        {

        }

        public override void ExecuteInFixedUpdate(BaseGameEntity entity)
        {

        }

        public override void Exit(BaseGameEntity entity)
        {

        }

        public override bool OnMessage(BaseGameEntity entity, Telegram message)
        {
            return false;
        }
    }
}
