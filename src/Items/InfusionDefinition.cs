/*
 * Static catalogue of every infusion. Each entry gives its vanilla base prefab, its texts, its
 * crafting cost and its family, and properties derive its localization keys and clone prefab name
 * from its Id. InfusionFactory walks All to clone and register items and build recipes. The HUD
 * effect factory reads the same entries for names and durations, and the icon factory uses Id to
 * choose a tint. Entries are plain objects filled by object initializers, so any field left unset
 * keeps its declared default.
 */
using System;

namespace AdagasCruzadas.Items
{
    /// <summary>
    /// Descrição de cada infusão aprimoradora: custo de criação + onde/como age
    /// (família 1 = dano direto no golpe; vampirismo; família 2 = status aplicado ao acertar).
    /// </summary>
    class InfusionDefinition
    {
        /// <summary>
        /// Five minutes. It becomes the starting ttl of each HUD status effect. When the HUD sync
        /// re-adds an effect, it replaces that ttl with the remaining time.
        /// </summary>
        public const float DurationSeconds = 300f;

        /// <summary>
        /// Every derived name hangs off this value: the localization keys, the clone prefab name,
        /// the HUD effect name and the icon tint. Renaming an enum member therefore renames the
        /// prefab and changes its stable hash.
        /// </summary>
        public InfusionId Id;

        /// <summary>
        /// Prefab vanilla usado como base (ItemDrop + StatusEffect consumível); o ícone
        /// colorido por tipo é gerado em código.
        /// </summary>
        public string SourcePrefabName;

        public string NamePt;
        public string NameEn;

        public string DescriptionPt;
        public string DescriptionEn;

        /// <summary>Custo de crafting: prefab do item vanilla + quantidade.</summary>
        public RequirementDef[] Requirements;

        /// <summary>
        /// Selects which data field matters. DirectDamage entries set DamageType, Status entries
        /// set TargetStatusEffectName, and the Vampirism entry sets neither. A Status entry keeps
        /// the default DamageType, and non-Status entries keep TargetStatusEffectName as null.
        /// </summary>
        public InfusionFamily Family;

        /// <summary>Só **Família 1** (DirectDamage) usa: elemento adicionado ao golpe.</summary>
        public ElementalDamageType DamageType;

        /// <summary>Só **Família 2** (Status) usa: status aplicado ao acertar.</summary>
        public string TargetStatusEffectName;

        /// <summary>
        /// Resolved through CraftingStationLookup.Find when a recipe is built. If the station is
        /// not found yet, no recipe is cached and the build is attempted again on the next
        /// registration call.
        /// </summary>
        public const string CraftingStation = "piece_workbench";
        /// <summary>
        /// Copied into each recipe's m_minStationLevel, so the workbench must be upgraded to level
        /// 2.
        /// </summary>
        public const int MinStationLevel = 2;

        /// <summary>Valor base da parcela de dano elemental de **Família 1** (DirectDamage).</summary>
        public float BaseDamage = 10f;

        /// <summary>Chance (0–1) por golpe na **Família 2** (Status).</summary>
        public float Chance = 0.5f;

        /// <summary>Vampirism: fração do dano convertida em cura (0 a 1).</summary>
        public float HealPercent = 0.15f;

        /// <summary>Slow: intensidade da lentidão aplicada ao alvo.</summary>
        public float SlowPercent = 0.3f;

        /// <summary>Chaves de localização derivadas do Id.</summary>
        public string NameKey
        {
            get
            {
                // Lowercased enum name with a fixed prefix. For example, Fire gives
                // "adagascruzadas_infusion_fire", and Lightning gives
                // "adagascruzadas_infusion_lightning".
                return "adagascruzadas_infusion_" + Id.ToString().ToLowerInvariant();
            }
        }

        public string DescriptionKey
        {
            get
            {
                // Appends a suffix to the name key, so Fire gives
                // "adagascruzadas_infusion_fire_desc".
                return NameKey + "_desc";
            }
        }

        public string NameToken
        {
            get
            {
                // The "$" prefix marks the string as a localization token. InfusionFactory stores
                // it in the item's m_name, so the shown name is resolved through this key, and the
                // HUD effect uses it too.
                return "$" + NameKey;
            }
        }

        public string DescriptionToken
        {
            get
            {
                // Stored as the item description, giving "$adagascruzadas_infusion_fire_desc" for
                // Fire.
                return "$" + DescriptionKey;
            }
        }

        public string ClonePrefabName
        {
            get
            {
                // Unlike NameKey, this keeps the enum's casing, so Fire gives
                // "AdagasCruzadas_InfusionFire". The string becomes the clone's GameObject name
                // and the key of the factory's clone and recipe dictionaries. Its stable hash
                // registers the clone in ZNetScene.
                return "AdagasCruzadas_Infusion" + Id.ToString();
            }
        }

        /// <summary>
        /// Each entry needs a distinct Id. ClonePrefabName keys the factory dictionaries, so
        /// duplicates would collapse into one clone, and EnsureClones' count check against
        /// All.Length would never match. Every requirement and base prefab name must exist in
        /// ObjectDB: an unknown base prefab skips that infusion, and an unknown ingredient drops
        /// its whole recipe.
        /// </summary>
        public static readonly InfusionDefinition[] All = new InfusionDefinition[]
        {
            new InfusionDefinition {
                // Every entry lists Resin first, with an amount of 3. The third RequirementDef
                // argument becomes m_amountPerLevel, and 0 there adds no cost per quality level.
                Id = InfusionId.Fire,
                SourcePrefabName = "BarleyWine",
                NamePt = "Resina Incendiária", NameEn = "Blazing Resin",
                DescriptionPt = "Um óleo espesso que guarda fogo represado em cada gota. Os seguidores do mago Nocthar o destilavam em fogueiras que nunca se apagavam — oferenda e arma a um só tempo.",
                DescriptionEn = "A thick oil that holds fire trapped in every drop. Followers of the mage Nocthar distilled it over bonfires that never died out — offering and weapon at once.",
                Requirements = new[] {
                    new RequirementDef("Resin", 3, 0),
                    new RequirementDef("SurtlingCore", 1, 0)
                },
                Family = InfusionFamily.DirectDamage,
                DamageType = ElementalDamageType.Fire
            },
            new InfusionDefinition {
                Id = InfusionId.Frost,
                SourcePrefabName = "MeadFrostResist",
                NamePt = "Resina Congelante", NameEn = "Freezing Resin",
                DescriptionPt = "Um óleo que nunca aquece, nem sob o sol mais cruel. Os povos da montanha o passavam nas lâminas para que suas presas parassem de fugir — e, por fim, de sentir.",
                DescriptionEn = "An oil that never warms, not even under the cruelest sun. Mountain folk coated their blades with it so their prey would stop fleeing — and, at last, stop feeling.",
                Requirements = new[] {
                    new RequirementDef("Resin", 3, 0),
                    new RequirementDef("FreezeGland", 2, 0)
                },
                Family = InfusionFamily.DirectDamage,
                DamageType = ElementalDamageType.Frost
            },
            new InfusionDefinition {
                Id = InfusionId.Lightning,
                SourcePrefabName = "MeadLightfoot",
                NamePt = "Resina Fulminante", NameEn = "Fulminating Resin",
                DescriptionPt = "Presa no vidro, uma tempestade que nunca se cansa de estourar. Tarkir, o Corta-Relâmpagos, jurou a Tyr que nenhum inimigo ficaria de pé diante dela.",
                DescriptionEn = "Trapped in glass, a storm that never tires of breaking. Tarkir, the Lightning-Cutter, swore to Tyr that no enemy would remain standing before it.",
                Requirements = new[] {
                    new RequirementDef("Resin", 3, 0),
                    new RequirementDef("Thunderstone", 1, 0)
                },
                Family = InfusionFamily.DirectDamage,
                DamageType = ElementalDamageType.Lightning
            },
            new InfusionDefinition {
                Id = InfusionId.Spirit,
                SourcePrefabName = "MeadEitrLingering",
                NamePt = "Resina do Banimento", NameEn = "Banishment Resin",
                DescriptionPt = "Forjada para subjugar o que não deveria caminhar entre os vivos. Fórmula tão antiga quanto os primeiros homens, usada para banir o mal que espreita nas noites sem fim.",
                DescriptionEn = "Forged to subdue what should not walk among the living. A formula as old as the first men, used to banish the evil that lurks in the endless nights.",
                Requirements = new[] {
                    new RequirementDef("Resin", 3, 0),
                    new RequirementDef("BoneFragments", 5, 0),
                    new RequirementDef("Ectoplasm", 2, 0)
                },
                Family = InfusionFamily.DirectDamage,
                DamageType = ElementalDamageType.Spirit
            },
            new InfusionDefinition {
                Id = InfusionId.Poison,
                SourcePrefabName = "MeadPoisonResist",
                NamePt = "Resina Pestilenta", NameEn = "Pestilent Resin",
                DescriptionPt = "Um extrato nauseante, colhido onde nada cresce limpo. O povo de Brak o untava nas lâminas para que a morte chegasse muito antes do grito.",
                DescriptionEn = "A nauseating extract, gathered where nothing grows clean. The people of Brak smeared it on their blades so death would arrive long before the scream.",
                Requirements = new[] {
                    new RequirementDef("Resin", 3, 0),
                    new RequirementDef("Guck", 2, 0),
                    new RequirementDef("Ooze", 2, 0)
                },
                Family = InfusionFamily.DirectDamage,
                DamageType = ElementalDamageType.Poison
            },
            new InfusionDefinition {
                Id = InfusionId.Vampirism,
                SourcePrefabName = "MeadBzerker",
                NamePt = "Resina do Pacto Sanguíneo", NameEn = "Blood Pact Resin",
                DescriptionPt = "Selada com sangue ainda quente, firma um laço breve e cruel entre lâmina e vítima. Ravok, vampiro da linhagem de Azatoth, jamais soube compartilhar — só tomar.",
                DescriptionEn = "Sealed with still-warm blood, it forges a brief and cruel bond between blade and victim. Ravok, vampire of Azatoth's bloodline, never learned to share — only to take.",
                Requirements = new[] {
                    new RequirementDef("Resin", 3, 0),
                    new RequirementDef("Bloodbag", 1, 0),
                    new RequirementDef("Ectoplasm", 2, 0)
                },
                Family = InfusionFamily.Vampirism
            },
            new InfusionDefinition {
                Id = InfusionId.Slow,
                SourcePrefabName = "MeadTrollPheromones",
                NamePt = "Resina do Arruinado", NameEn = "Ruined One's Resin",
                DescriptionPt = "Um extrato espesso que entorpece os músculos do alvo. Técnica do Arruinado, caçador que perdeu tudo perseguindo as harpias da névoa — menos a paciência de esperar a presa cair.",
                DescriptionEn = "A thick extract that numbs the target's muscles. A technique of the Ruined One, a hunter who lost everything chasing the mist harpies — except the patience to wait for prey to fall.",
                Requirements = new[] {
                    new RequirementDef("Resin", 3, 0),
                    new RequirementDef("Tar", 2, 0),
                    new RequirementDef("Root", 2, 0)
                },
                Family = InfusionFamily.Status,
                TargetStatusEffectName = "AC_SE_Slowed"
            },
            new InfusionDefinition {
                Id = InfusionId.Bleed,
                SourcePrefabName = "MeadHealthMedium",
                NamePt = "Resina Corta Sangue", NameEn = "Bloodcut Resin",
                DescriptionPt = "Um óleo avermelhado que impede feridas de fechar. Diz a lenda que suas primeiras gotas caíram sobre um dente-de-leão, num campo ainda quente de sangue — e, desde então, nunca mais estancaram.",
                DescriptionEn = "A reddish oil that keeps wounds from closing. Legend says its first drops fell on a dandelion, in a field still warm with blood — and, ever since, they never stopped flowing.",
                Requirements = new[] {
                    new RequirementDef("Resin", 3, 0),
                    new RequirementDef("Bloodbag", 1, 0),
                    new RequirementDef("Dandelion", 3, 0)
                },
                Family = InfusionFamily.Status,
                TargetStatusEffectName = "AC_SE_Bleed"
            }
        };
    }
}
