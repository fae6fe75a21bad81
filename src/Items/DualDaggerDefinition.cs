/*
 * Holds the fixed list of paired-dagger items. Each entry names the item prefab to copy, the name
 * of the new prefab, Portuguese and English texts, and the station, level and ingredients of its
 * recipe. The factory reads All to clone items and build recipes. The localization patch reads the
 * same entries to register texts under keys derived from BasePrefabName, so the two stay in step
 * without a shared registry.
 */
namespace AdagasCruzadas.Items
{
    /// <summary>
    /// One recipe ingredient. The factory copies it into a game requirement, taking m_amount from
    /// Amount and m_amountPerLevel from AmountPerLevel, with m_recover set to true.
    /// </summary>
    internal class RequirementDef
    {
        /// <summary>
        /// The factory resolves this item prefab name through ObjectDB.GetItemPrefab. If any
        /// ingredient is not found, the whole recipe is abandoned and an error is logged.
        /// </summary>
        public string Item;
        public int Amount;
        /// <summary>
        /// Defaults to 0. Some entries, such as the GreydwarfEye ingredient, set Amount to 0 and
        /// give only a per-level value, here 16.
        /// </summary>
        public int AmountPerLevel;

        public RequirementDef(string item, int amount, int amountPerLevel = 0)
        {
            Item = item;
            Amount = amount;
            AmountPerLevel = amountPerLevel;
        }
    }

    internal class DualDaggerDefinition
    {
        /// <summary>
        /// The existing item prefab that gets cloned. Its name is also the source of the
        /// localization keys below.
        /// </summary>
        public string BasePrefabName;
        /// <summary>
        /// The name given to the clone. The factory keys its clone and recipe dictionaries by this
        /// value, and the recipe is named Recipe_ followed by it.
        /// </summary>
        public string DualPrefabName;

        /// <summary>
        /// Each entry keeps both languages. The localization patch uses the Pt texts only for
        /// Portuguese_Brazilian and the En texts for every other language.
        /// </summary>
        public string NamePt;
        public string NameEn;
        public string DescriptionPt;
        public string DescriptionEn;

        /// <summary>
        /// The station's prefab name, resolved through CraftingStationLookup.Find. While it cannot
        /// be found, the recipe is not built and is tried again on a later registration.
        /// </summary>
        public string CraftingStation;
        public int MinStationLevel;
        public RequirementDef[] Requirements;

        /// <summary>
        /// When false, the factory replaces the clone's animation state with that of
        /// KnifeSkollAndHati. When true, the base knife keeps its own state. Only the flint and
        /// copper entries set it to true.
        /// </summary>
        public bool KeepBaseAnimationState;

        /// <summary>
        /// The base name is lowercased, so KnifeGold_FrostFire gives
        /// adagascruzadas_knifegold_frostfire_dual, and its description key is the same string with
        /// _desc appended.
        /// </summary>
        public string NameKey => $"adagascruzadas_{BasePrefabName.ToLowerInvariant()}_dual";
        public string DescriptionKey => $"{NameKey}_desc";

        /// <summary>
        /// The factory writes these $-prefixed tokens into the item's name and description, while
        /// the localization patches register the bare keys.
        /// </summary>
        public string NameToken => $"${NameKey}";
        public string DescriptionToken => $"${DescriptionKey}";

        /// <summary>
        /// The array order decides the order in which clones are made and recipes are added. Each
        /// DualPrefabName must be distinct, because the factory keys its clones and recipes by it.
        /// </summary>
        public static readonly DualDaggerDefinition[] All =
        {
            new DualDaggerDefinition
            {
                // Ingredients are copied field by field, so Flint 8 with 4 per level becomes a
                // requirement with amount 8 and per-level amount 4. Later entries list item
                // prefabs such as KnifeGold as ingredients, and the factory resolves these like
                // any other ingredient.
                BasePrefabName = "KnifeFlint",
                DualPrefabName = "AdagasCruzadas_KnifeFlint_Dual",
                NamePt = "Adagas Cruzadas de Sílex",
                NameEn = "Flint Crossed Daggers",
                DescriptionPt = "Um par de facas de sílex lascado, uma para cada mão. O primeiro passo de quem aprende o ofício das Adagas Cruzadas.",
                DescriptionEn = "A pair of knapped flint knives, one for each hand. The first step of anyone learning the craft of the Crossed Daggers.",
                CraftingStation = "piece_workbench",
                MinStationLevel = 1,
                Requirements = new[]
                {
                    new RequirementDef("Wood", 4),
                    new RequirementDef("Flint", 8, 4),
                    new RequirementDef("LeatherScraps", 4)
                },
                KeepBaseAnimationState = true
            },
            new DualDaggerDefinition
            {
                BasePrefabName = "KnifeCopper",
                DualPrefabName = "AdagasCruzadas_KnifeCopper_Dual",
                NamePt = "Adagas Cruzadas de Cobre",
                NameEn = "Copper Crossed Daggers",
                DescriptionPt = "Duas lâminas de cobre gêmeas. Leves, rápidas e feitas para golpear em par.",
                DescriptionEn = "Twin copper blades. Light, quick, and made to strike as a pair.",
                CraftingStation = "forge",
                MinStationLevel = 1,
                Requirements = new[]
                {
                    new RequirementDef("Wood", 4),
                    new RequirementDef("Copper", 16, 8),
                    new RequirementDef("GreydwarfEye", 0, 16)
                },
                KeepBaseAnimationState = true
            },
            new DualDaggerDefinition
            {
                BasePrefabName = "KnifeChitin",
                DualPrefabName = "AdagasCruzadas_KnifeChitin_Dual",
                NamePt = "Adagas Cruzadas Abissais",
                NameEn = "Abyssal Crossed Daggers",
                DescriptionPt = "Duas navalhas arrancadas das profundezas. Cortam como se ainda lembrassem do mar.",
                DescriptionEn = "Two razors torn from the depths. They cut as if they still remembered the sea.",
                CraftingStation = "piece_workbench",
                MinStationLevel = 2,
                Requirements = new[]
                {
                    new RequirementDef("FineWood", 8),
                    new RequirementDef("Chitin", 40, 20),
                    new RequirementDef("LeatherScraps", 4)
                }
            },
            new DualDaggerDefinition
            {
                BasePrefabName = "KnifeSilver",
                DualPrefabName = "AdagasCruzadas_KnifeSilver_Dual",
                NamePt = "Adagas Cruzadas de Prata",
                NameEn = "Silver Crossed Daggers",
                DescriptionPt = "Um par de adagas de prata. O que uma não termina, a outra termina — e o que é da noite, ambas afastam.",
                DescriptionEn = "A pair of silver daggers. What one does not finish, the other does — and what belongs to the night, both drive away.",
                CraftingStation = "forge",
                MinStationLevel = 3,
                Requirements = new[]
                {
                    new RequirementDef("Wood", 4, 2),
                    new RequirementDef("Silver", 20, 10),
                    new RequirementDef("LeatherScraps", 6, 2),
                    new RequirementDef("Iron", 4, 2)
                }
            },
            new DualDaggerDefinition
            {
                BasePrefabName = "KnifeBlackMetal",
                DualPrefabName = "AdagasCruzadas_KnifeBlackMetal_Dual",
                NamePt = "Adagas Cruzadas de Metal Negro",
                NameEn = "Black Metal Crossed Daggers",
                DescriptionPt = "Duas lâminas de metal negro, afiadas até o silêncio. A marca de um assassino das Adagas Cruzadas.",
                DescriptionEn = "Two black metal blades, sharpened into silence. The mark of a Crossed Daggers assassin.",
                CraftingStation = "forge",
                MinStationLevel = 4,
                Requirements = new[]
                {
                    new RequirementDef("FineWood", 8),
                    new RequirementDef("BlackMetal", 20, 8),
                    new RequirementDef("LinenThread", 10, 10)
                }
            },
            new DualDaggerDefinition
            {
                BasePrefabName = "KnifeGold",
                DualPrefabName = "AdagasCruzadas_KnifeGold_Dual",
                NamePt = "Adagas Cruzadas Nórdicas",
                NameEn = "Nord Crossed Daggers",
                DescriptionPt = "Um par de adagas nórdicas fundidas em ouro das Terras de Cinza. Pesam pouco na mão e muito na consciência de quem as enfrenta.",
                DescriptionEn = "A pair of Nord daggers cast from Ashlands gold. Light in the hand, heavy on the conscience of those who face them.",
                CraftingStation = "blackforge",
                MinStationLevel = 4,
                Requirements = new[]
                {
                    new RequirementDef("Gold", 40, 20),
                    new RequirementDef("MoldKnife", 1),
                    new RequirementDef("Frostwood", 20, 10),
                    new RequirementDef("Upgrader7Weapon", 1)
                }
            },
            new DualDaggerDefinition
            {
                BasePrefabName = "KnifeGold_BloodLightning",
                DualPrefabName = "AdagasCruzadas_KnifeGold_BloodLightning_Dual",
                NamePt = "Adagas Cruzadas de Trovossangue",
                NameEn = "Thunderblood Crossed Daggers",
                DescriptionPt = "Duas adagas nórdicas banhadas em trovossangue. Cada corte deixa o ar cheirando a tempestade.",
                DescriptionEn = "Two Nord daggers steeped in thunderblood. Every cut leaves the air smelling of storm.",
                CraftingStation = "blackforge",
                MinStationLevel = 4,
                Requirements = new[]
                {
                    new RequirementDef("KnifeGold", 2),
                    new RequirementDef("Gold", 40, 20),
                    new RequirementDef("OrbThunderBlood", 2, 2),
                    new RequirementDef("Upgrader7Weapon", 1)
                }
            },
            new DualDaggerDefinition
            {
                BasePrefabName = "KnifeGold_FrostFire",
                DualPrefabName = "AdagasCruzadas_KnifeGold_FrostFire_Dual",
                NamePt = "Adagas Cruzadas de Fogogelo",
                NameEn = "Frostfire Crossed Daggers",
                DescriptionPt = "Duas adagas nórdicas temperadas em fogogelo. Uma lâmina queima, a outra congela; nenhuma perdoa.",
                DescriptionEn = "Two Nord daggers tempered in frostfire. One blade burns, the other freezes; neither forgives.",
                CraftingStation = "blackforge",
                MinStationLevel = 4,
                Requirements = new[]
                {
                    new RequirementDef("KnifeGold", 2),
                    new RequirementDef("Gold", 40, 20),
                    new RequirementDef("OrbFrostFire", 2, 2),
                    new RequirementDef("Upgrader7Weapon", 1)
                }
            }
        };
    }
}
