/*
 * Maps one row of the SQLite "elements" table onto a flat set of properties, one per column,
 * through sqlite-net's Table and Column attributes, keyed by atomic_number. Several text columns
 * (isotopes, density, supply_data, specific_heat_capacity and the three moduli) hold JSON arrays
 * that Elements parses. Many numeric columns have a string companion ending in _pres, and that
 * companion is what Elements reads for display. Elements finds some of these properties by
 * building their names at run time, so renaming one here breaks those lookups without a compile
 * error: GetProperty just returns null.
 */
using SQLite;

namespace ObtaRo
{

	/// <summary>
	/// Without this attribute sqlite-net would use the class name, BaseElements, as the table name,
	/// so the attribute is what ties the class to the existing "elements" table.
	/// </summary>
	[Table("elements")]
	public class BaseElements
	{
        /// <summary>
        /// Each Column attribute fixes the database column name separately from the property name.
        /// Elements' reflection lookups use the property name, so both must stay as written.
        /// </summary>
        [Column("name")]
        public string name { get; set; }

        [Column("symbol")]
        public string symbol { get; set; }

        /// <summary>
        /// Elements.DiscoveryInfo treats 0 here as "no date" and compares this value's ToString
        /// text with discovery_date_description to decide which of the two to show.
        /// </summary>
        [Column("discovery_date")]
        public float discovery_date { get; set; }

        /// <summary>
        /// When this is non-blank and differs from the date's text, DiscoveryInfo shows it alone,
        /// without discovered_by.
        /// </summary>
        [Column("discovery_date_description")]
        public string discovery_date_description { get; set; }

        /// <summary>
        /// Appended by DiscoveryInfo only when the description is blank or equals the date's text.
        /// </summary>
        [Column("discovered_by")]
        public string discovered_by { get; set; }

        [Column("name_origin")]
        public string name_origin { get; set; }

        [Column("allotropes")]
        public string allotropes { get; set; }

        [Column("property")]
        public string property { get; set; }

        /// <summary>
        /// Kept as text. Elements.Group trims it and turns "19" and "20" into group names, so it
        /// must not be null when Group is read.
        /// </summary>
        [Column("group_num")]
        public string group_num { get; set; }

        [Column("period")]
        public string period { get; set; }

        [Column("block")]
        public string block { get; set; }

        /// <summary>
        /// Primary key without AutoIncrement: each row must carry its own number, and a second row
        /// with the same number violates the key.
        /// </summary>
        [Column("atomic_number"), PrimaryKey]
        public int atomic_number { get; set; }

        [Column("room_state")]
        public string room_state { get; set; }

        [Column("electron_config")]
        public string electron_config { get; set; }

        [Column("chemspider_link")]
        public string chemspider_link { get; set; }

        [Column("chemspider_id")]
        public double chemspider_id { get; set; }

        /// <summary>
        /// First of the float / string "_pres" pairs used throughout. The shown display helpers
        /// read only the string companion, and only for ionisation energies, vapour pressures and
        /// relative atomic mass.
        /// </summary>
        [Column("melting_c")]
        public float melting_c { get; set; }

        [Column("melting_c_pres")]
        public string melting_c_pres { get; set; }

        [Column("melting_f")]
        public float melting_f { get; set; }

        [Column("melting_f_pres")]
        public string melting_f_pres { get; set; }

        [Column("melting_k")]
        public float melting_k { get; set; }

        [Column("melting_k_pres")]
        public string melting_k_pres { get; set; }

        [Column("boiling_c")]
        public float boiling_c { get; set; }

        [Column("boiling_c_pres")]
        public string boiling_c_pres { get; set; }

        [Column("boiling_f")]
        public float boiling_f { get; set; }

        [Column("boiling_f_pres")]
        public string boiling_f_pres { get; set; }

        [Column("boiling_k")]
        public float boiling_k { get; set; }

        [Column("boiling_k_pres")]
        public string boiling_k_pres { get; set; }

        [Column("sublimes")]
        public string sublimes { get; set; }

        /// <summary>
        /// JSON array text. GetDensities reads the keys name, density_pres and temperature_k_pres
        /// from each object; empty or null text gives an empty list.
        /// </summary>
        [Column("density")]
        public string density { get; set; }

        /// <summary>
        /// Only the "_pres" companion below is read by RelativeAtomicMass.
        /// </summary>
        [Column("rel_atomic_mass")]
        public float rel_atomic_mass { get; set; }

        [Column("rel_atomic_mass_pres")]
        public string rel_atomic_mass_pres { get; set; }

        /// <summary>
        /// Only tested for null. A null value makes RelativeAtomicMass wrap the _pres text in
        /// square brackets.
        /// </summary>
        [Column("rel_atomic_mass_stable")]
        public string rel_atomic_mass_stable { get; set; }

        /// <summary>
        /// JSON array text, read by GetIsotopes and KeyIsotopesAsString using the keys key_isotope,
        /// isotope, atomic_mass_pres, abundance_pres, half_life and decay_mode.
        /// </summary>
        [Column("isotopes")]
        public string isotopes { get; set; }

        [Column("cas_number")]
        public string cas_number { get; set; }

        [Column("image_explanation")]
        public string image_explanation { get; set; }

        [Column("appearance")]
        public string appearance { get; set; }

        [Column("source")]
        public string source { get; set; }

        [Column("uses")]
        public string uses { get; set; }

        [Column("biological_role")]
        public string biological_role { get; set; }

        [Column("abundance")]
        public string abundance { get; set; }

        [Column("radius_non_bonded")]
        public float radius_non_bonded { get; set; }

        [Column("radius_non_bonded_pres")]
        public string radius_non_bonded_pres { get; set; }

        [Column("radius_covalent")]
        public float radius_covalent { get; set; }

        [Column("radius_covalent_pres")]
        public string radius_covalent_pres { get; set; }

        [Column("electron_affinity")]
        public float electron_affinity { get; set; }

        [Column("electron_affinity_pres")]
        public string electron_affinity_pres { get; set; }

        [Column("electron_affinity_stable")]
        public string electron_affinity_stable { get; set; }

        [Column("electronegativity")]
        public float electronegativity { get; set; }

        [Column("electronegativity_pres")]
        public string electronegativity_pres { get; set; }

        /// <summary>
        /// IonisationPres and HasIonisation build the name "ionisation_energy_" + n + "_pres" for n
        /// from 1 to 8, so the numbering and the suffix of these eight pairs must stay exactly as
        /// written.
        /// </summary>
        [Column("ionisation_energy_1")]
        public float ionisation_energy_1 { get; set; }

        [Column("ionisation_energy_1_pres")]
        public string ionisation_energy_1_pres { get; set; }

        [Column("ionisation_energy_2")]
        public float ionisation_energy_2 { get; set; }

        [Column("ionisation_energy_2_pres")]
        public string ionisation_energy_2_pres { get; set; }

        [Column("ionisation_energy_3")]
        public float ionisation_energy_3 { get; set; }

        [Column("ionisation_energy_3_pres")]
        public string ionisation_energy_3_pres { get; set; }

        [Column("ionisation_energy_4")]
        public float ionisation_energy_4 { get; set; }

        [Column("ionisation_energy_4_pres")]
        public string ionisation_energy_4_pres { get; set; }

        [Column("ionisation_energy_5")]
        public float ionisation_energy_5 { get; set; }

        [Column("ionisation_energy_5_pres")]
        public string ionisation_energy_5_pres { get; set; }

        [Column("ionisation_energy_6")]
        public float ionisation_energy_6 { get; set; }

        [Column("ionisation_energy_6_pres")]
        public string ionisation_energy_6_pres { get; set; }

        [Column("ionisation_energy_7")]
        public float ionisation_energy_7 { get; set; }

        [Column("ionisation_energy_7_pres")]
        public string ionisation_energy_7_pres { get; set; }

        [Column("ionisation_energy_8")]
        public float ionisation_energy_8 { get; set; }

        [Column("ionisation_energy_8_pres")]
        public string ionisation_energy_8_pres { get; set; }

        /// <summary>
        /// JSON array text parsed by GetSupplyData. Besides empty text, the literal text "null" is
        /// also treated as no data.
        /// </summary>
        [Column("supply_data")]
        public string supply_data { get; set; }

        [Column("oxidation_states")]
        public string oxidation_states { get; set; }

        /// <summary>
        /// This and the three modulus columns below are the only names GetArrayProperties accepts.
        /// Each holds a JSON array whose objects carry "name" plus specific_heat_capacity_pres here
        /// or modulus_pres for the moduli.
        /// </summary>
        [Column("specific_heat_capacity")]
        public string specific_heat_capacity { get; set; }

        [Column("shear_modulus")]
        public string shear_modulus { get; set; }

        [Column("youngs_modulus")]
        public string youngs_modulus { get; set; }

        [Column("bulk_modulus")]
        public string bulk_modulus { get; set; }

        /// <summary>
        /// VapourPres and HasVapourPres build "vp_" + n + "_pres" names. These eleven pairs, 400 to
        /// 2400 in steps of 200, are the only names that lookup can find.
        /// </summary>
        [Column("vp_400")]
        public float vp_400 { get; set; }

        [Column("vp_400_pres")]
        public string vp_400_pres { get; set; }

        [Column("vp_600")]
        public float vp_600 { get; set; }

        [Column("vp_600_pres")]
        public string vp_600_pres { get; set; }

        [Column("vp_800")]
        public float vp_800 { get; set; }

        [Column("vp_800_pres")]
        public string vp_800_pres { get; set; }

        [Column("vp_1000")]
        public float vp_1000 { get; set; }

        [Column("vp_1000_pres")]
        public string vp_1000_pres { get; set; }

        [Column("vp_1200")]
        public float vp_1200 { get; set; }

        [Column("vp_1200_pres")]
        public string vp_1200_pres { get; set; }

        [Column("vp_1400")]
        public float vp_1400 { get; set; }

        [Column("vp_1400_pres")]
        public string vp_1400_pres { get; set; }

        [Column("vp_1600")]
        public float vp_1600 { get; set; }

        [Column("vp_1600_pres")]
        public string vp_1600_pres { get; set; }

        [Column("vp_1800")]
        public float vp_1800 { get; set; }

        [Column("vp_1800_pres")]
        public string vp_1800_pres { get; set; }

        [Column("vp_2000")]
        public float vp_2000 { get; set; }

        [Column("vp_2000_pres")]
        public string vp_2000_pres { get; set; }

        [Column("vp_2200")]
        public float vp_2200 { get; set; }

        [Column("vp_2200_pres")]
        public string vp_2200_pres { get; set; }

        [Column("vp_2400")]
        public float vp_2400 { get; set; }

        [Column("vp_2400_pres")]
        public string vp_2400_pres { get; set; }

        /// <summary>
        /// Plain text and link columns from here to image_electron_url; none is parsed by the shown
        /// helpers.
        /// </summary>
        [Column("history")]
        public string history { get; set; }

        [Column("audio_url")]
        public string audio_url { get; set; }

        [Column("audio_transcript")]
        public string audio_transcript { get; set; }

        [Column("youtube_urls")]
        public string youtube_urls { get; set; }

        [Column("image_murray_large_url")]
        public string image_murray_large_url { get; set; }

        [Column("image_usage_url")]
        public string image_usage_url { get; set; }

        [Column("image_state_url")]
        public string image_state_url { get; set; }

        [Column("image_electron_url")]
        public string image_electron_url { get; set; }

        /// <summary>
        /// A column of the same name also exists in the headings and refs tables.
        /// </summary>
        [Column("__version")]
        public int __version { get; set; }

        /// <summary>
        /// These flattened columns repeat the keys of the isotopes JSON, but Elements builds
        /// Isotope objects from the isotopes text, not from these columns.
        /// </summary>
        [Column("isotopes_key_isotope")]
        public string isotopes_key_isotope { get; set; }

        [Column("isotopes_isotope")]
        public string isotopes_isotope { get; set; }

        [Column("isotopes_atomic_mass")]
        public float isotopes_atomic_mass { get; set; }

        [Column("isotopes_atomic_mass_pres")]
        public string isotopes_atomic_mass_pres { get; set; }

        [Column("isotopes_abundance")]
        public float isotopes_abundance { get; set; }

        [Column("isotopes_abundance_pres")]
        public string isotopes_abundance_pres { get; set; }

        [Column("isotopes_half_life")]
        public string isotopes_half_life { get; set; }

        [Column("isotopes_decay_mode")]
        public string isotopes_decay_mode { get; set; }

        /// <summary>
        /// Flattened copies of the supply_data JSON keys. GetSupplyData reads the JSON text, not
        /// these columns.
        /// </summary>
        [Column("supply_data_name")]
        public string supply_data_name { get; set; }

        [Column("supply_data_scarcity")]
        public float supply_data_scarcity { get; set; }

        [Column("supply_data_scarcity_pres")]
        public string supply_data_scarcity_pres { get; set; }

        [Column("supply_data_abundance")]
        public float supply_data_abundance { get; set; }

        [Column("supply_data_abundance_pres")]
        public string supply_data_abundance_pres { get; set; }

        [Column("supply_data_reserve_base")]
        public float supply_data_reserve_base { get; set; }

        [Column("supply_data_reserve_base_pres")]
        public string supply_data_reserve_base_pres { get; set; }

        [Column("supply_data_production_concentration")]
        public float supply_data_production_concentration { get; set; }

        [Column("supply_data_production_concentration_pres")]
        public string supply_data_production_concentration_pres { get; set; }

        [Column("supply_data_stability_producer")]
        public float supply_data_stability_producer { get; set; }

        [Column("supply_data_stability_producer_pres")]
        public string supply_data_stability_producer_pres { get; set; }

        [Column("supply_data_stability_reserve")]
        public float supply_data_stability_reserve { get; set; }

        [Column("supply_data_stability_reserve_pres")]
        public string supply_data_stability_reserve_pres { get; set; }

        /// <summary>
        /// Numbered 1 to 3, matching the keys GetValues builds with its default count of 3.
        /// </summary>
        [Column("supply_data_country_mined_1")]
        public string supply_data_country_mined_1 { get; set; }

        [Column("supply_data_country_mined_2")]
        public string supply_data_country_mined_2 { get; set; }

        [Column("supply_data_country_mined_3")]
        public string supply_data_country_mined_3 { get; set; }

        [Column("supply_data_country_production_1")]
        public string supply_data_country_production_1 { get; set; }

        [Column("supply_data_country_production_2")]
        public string supply_data_country_production_2 { get; set; }

        [Column("supply_data_country_production_3")]
        public string supply_data_country_production_3 { get; set; }

        [Column("supply_data_recycling_rate")]
        public string supply_data_recycling_rate { get; set; }

        [Column("supply_data_substitutability")]
        public string supply_data_substitutability { get; set; }

        /// <summary>
        /// Flattened copies of the density JSON keys. GetDensities reads the density JSON text
        /// instead.
        /// </summary>
        [Column("density_name")]
        public string density_name { get; set; }

        [Column("density_density")]
        public float density_density { get; set; }

        [Column("density_density_pres")]
        public string density_density_pres { get; set; }

        [Column("density_temperature_k")]
        public float density_temperature_k { get; set; }

        [Column("density_temperature_k_pres")]
        public string density_temperature_k_pres { get; set; }

        /// <summary>
        /// Flattened copy of the specific_heat_capacity JSON keys; GetArrayProperties pairs name
        /// with specific_heat_capacity_pres from the JSON.
        /// </summary>
        [Column("specific_heat_capacity_name")]
        public string specific_heat_capacity_name { get; set; }

        [Column("specific_heat_capacity_specific_heat_capacity")]
        public float specific_heat_capacity_specific_heat_capacity { get; set; }

        [Column("specific_heat_capacity_specific_heat_capacity_pres")]
        public string specific_heat_capacity_specific_heat_capacity_pres { get; set; }

        /// <summary>
        /// Modulus columns follow one pattern: the JSON key is "modulus_pres", which is why each
        /// flattened name ends in _modulus_modulus_pres.
        /// </summary>
        [Column("bulk_modulus_name")]
        public string bulk_modulus_name { get; set; }

        [Column("bulk_modulus_modulus")]
        public float bulk_modulus_modulus { get; set; }

        [Column("bulk_modulus_modulus_pres")]
        public string bulk_modulus_modulus_pres { get; set; }

        [Column("shear_modulus_name")]
        public string shear_modulus_name { get; set; }

        [Column("shear_modulus_modulus")]
        public float shear_modulus_modulus { get; set; }

        [Column("shear_modulus_modulus_pres")]
        public string shear_modulus_modulus_pres { get; set; }

        [Column("youngs_modulus_name")]
        public string youngs_modulus_name { get; set; }

        [Column("youngs_modulus_modulus")]
        public float youngs_modulus_modulus { get; set; }

        [Column("youngs_modulus_modulus_pres")]
        public string youngs_modulus_modulus_pres { get; set; }
    }
}
