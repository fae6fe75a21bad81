namespace AdagasCruzadas.Combat
{
    /// <summary>
    /// Damage multiplier from the Knives skill: <see cref="PerLevel"/> per skill level.
    /// </summary>
    internal static class KnifeSkillBonus
    {
        private const float PerLevel = 0.0045f;

        /// <summary>
        /// The multiplier for a swing made under <paramref name="weaponSkill"/>; only the Knives skill
        /// gets a bonus, every other skill returns 1.
        /// </summary>
        public static float Multiplier(Skills.SkillType weaponSkill, float skillLevel)
        {
            if (weaponSkill != Skills.SkillType.Knives)
            {
                return 1f;
            }
            // Linear: at level 100 the multiplier is 1 + 100 × 0.0045 = 1.45.
            return 1f + skillLevel * PerLevel;
        }

        /// <summary>The multiplier for a given Knives skill level.</summary>
        public static float Multiplier(float knifeSkillLevel) => 1f + knifeSkillLevel * PerLevel;
    }
}
