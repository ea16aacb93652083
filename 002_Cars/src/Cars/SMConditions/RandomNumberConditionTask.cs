/*
 * Condition that rolls a die on each check, using the generator created at init. When the roll
 * equals ConditionPassNumber it reports true through YieldReturn; the direct result is always
 * false.
 */
using UnityEngine;
using NodeCanvas.Framework;
using Cars.Utils;

namespace Cars.SMConditions
{
    public class RandomNumberConditionTask : ConditionTask
    {
        public int MaxNumber;
        public int ConditionPassNumber;
        private XoroshiroRandomNumberGenerator _rng;

        protected override string OnInit()
        {
            _rng = new XoroshiroRandomNumberGenerator();
            return base.OnInit();
        }

        protected override bool OnCheck()
        {
            int rollResult = (int)_rng.RandomDice((ulong)MaxNumber, 1UL);
            if (rollResult == ConditionPassNumber)
            {
                YieldReturn(true);
            }

            return false;
        }
    }
}
