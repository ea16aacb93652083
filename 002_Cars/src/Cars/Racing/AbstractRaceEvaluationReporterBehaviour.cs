/*
 * Base for race evaluation components, giving each one a race manager reference set in the
 * inspector.
 */
using UnityEngine;

namespace Cars.Racing
{
    public abstract class AbstractRaceEvaluationReporterBehaviour : MonoBehaviour
    {
        [SerializeField]
        protected RaceManagerBehaviour _raceManager;
    }
}
