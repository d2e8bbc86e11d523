/*
 * Runs the boss fight's phases. Start enters Waiting, and after two seconds PhaseOne puts the bull
 * into Idle. PhaseTwo, which the bull requests when it dies, calls DestroyAllSmallTowers(1).
 * Finish only records the state.
 */
using System.Collections;
using UnityEngine;

namespace Enemies.BullOfMinos
{
    public class BullOfMinosAI : MonoBehaviour
    {
        public BullOfMinosEnemy phaseOneBull;
        public MainTower phaseTwoTower;
        public SmallTowerManager smallTowerManager;

        private BossFightBullState GameState { get; set; }


        public void ChangeState(BossFightBullState newState)
        {
            // The state is stored before the switch, so Finish and any later state are recorded
            // even though they start no action.
            GameState = newState;

            switch (newState)
            {
                case BossFightBullState.Waiting:
                    StartCoroutine(WaitUntilFightStart());
                    break;
                case BossFightBullState.PhaseOne:
                    phaseOneBull.ChangeState(BossState.Idle);
                    break;
                case BossFightBullState.PhaseTwo:
                    smallTowerManager.DestroyAllSmallTowers(1);
                    break;
                case BossFightBullState.Finish:
                    break;
            }
        }

        private IEnumerator WaitUntilFightStart()
        {
            // Waiting lasts a fixed two seconds before PhaseOne.
            yield return new WaitForSeconds(2);
            ChangeState(BossFightBullState.PhaseOne);
        }

        private void Start()
        {
            ChangeState(BossFightBullState.Waiting);
        }
    }
}
