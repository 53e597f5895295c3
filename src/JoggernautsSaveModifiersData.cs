/*
 * Keeps one set of modifier values for each of four difficulty types, plus the current type. Get,
 * Set and ResetCurrentType act on the set matching currentType, and the next and previous methods
 * cycle the type with wrap-around. JoggernautsSaveModifiersValuesData holds one set, resets it to
 * per-type defaults and compares its values. Two static helpers convert between a float game speed
 * and a speed band.
 */
using System;
using UnityEngine;


namespace DalviBex.Joggernauts
{
	[Serializable]
	public class JoggernautsSaveModifiersData {
		public JoggernautsSaveModifiersValuesData easierValues;
		public JoggernautsSaveModifiersValuesData normalValues;
		public JoggernautsSaveModifiersValuesData riskyValues;
		public JoggernautsSaveModifiersValuesData zachmodeValues;
		
		public JoggernautsModifierType currentType = JoggernautsModifierType.Normal;
		
		/// <summary>
		/// Each set starts from its own type's defaults; currentType keeps its initializer, Normal.
		/// </summary>
		public JoggernautsSaveModifiersData() {
			this.easierValues = JoggernautsSaveModifiersValuesData.ValuesDataForType(JoggernautsModifierType.Easier);
			this.normalValues = JoggernautsSaveModifiersValuesData.ValuesDataForType(JoggernautsModifierType.Normal);
			this.riskyValues = JoggernautsSaveModifiersValuesData.ValuesDataForType(JoggernautsModifierType.Risky);
			this.zachmodeValues = JoggernautsSaveModifiersValuesData.ValuesDataForType(JoggernautsModifierType.Zachmode);
		}

		/// <summary>
		/// Deep copy: each set is copied field by field, so edits to the copy leave toCopy's sets
		/// unchanged.
		/// </summary>
		public JoggernautsSaveModifiersData(JoggernautsSaveModifiersData toCopy) {
			this.currentType = toCopy.currentType;
			this.easierValues = new JoggernautsSaveModifiersValuesData(toCopy.easierValues);
			this.normalValues = new JoggernautsSaveModifiersValuesData(toCopy.normalValues);
			this.riskyValues = new JoggernautsSaveModifiersValuesData(toCopy.riskyValues);
			this.zachmodeValues = new JoggernautsSaveModifiersValuesData(toCopy.zachmodeValues);
		}

		// MARK: - helpers

		public JoggernautsSaveModifiersValuesData GetCurrentValues() {
			switch (this.currentType) {
				case JoggernautsModifierType.Easier:
					return this.easierValues;
				case JoggernautsModifierType.Normal:
					return this.normalValues;
				case JoggernautsModifierType.Risky:
					return this.riskyValues;
				case JoggernautsModifierType.Zachmode:
					return this.zachmodeValues;
				// Any value other than the four known types falls back to the Normal set.
				default:
					return this.normalValues;
			}
		}

		/// <summary>
		/// Stores the passed reference, not a copy, so the caller's later edits show up here; an
		/// unknown currentType stores nothing.
		/// </summary>
		public void SetCurrentValues(JoggernautsSaveModifiersValuesData valuesData) {
			switch (this.currentType) {
				case JoggernautsModifierType.Easier:
					easierValues = valuesData;
					break;
				case JoggernautsModifierType.Normal:
					normalValues = valuesData;
					break;
				case JoggernautsModifierType.Risky:
					riskyValues = valuesData;
					break;
				case JoggernautsModifierType.Zachmode:
					zachmodeValues = valuesData;
					break;
			}
		}

		/// <summary>
		/// Resets the current set in place, using that set's own type field rather than
		/// currentType.
		/// </summary>
		public void ResetCurrentType() {
			switch (this.currentType) {
				case JoggernautsModifierType.Easier:
					this.easierValues.Reset();
					break;
				case JoggernautsModifierType.Normal:
					this.normalValues.Reset();
					break;
				case JoggernautsModifierType.Risky:
					this.riskyValues.Reset();
					break;
				case JoggernautsModifierType.Zachmode:
					this.zachmodeValues.Reset();
					break;
			}
		}
		
		public void SetNextType() {
			if (this.currentType == JoggernautsModifierType.Zachmode) {
				this.currentType = JoggernautsModifierType.Easier;
			} else {
				// Steps by the enum's underlying value, so this cycle holds only while Easier
				// through Zachmode are consecutive, with Zachmode last.
				this.currentType += 1;
			}
		}

		public void SetPreviousType() {
			if (this.currentType == JoggernautsModifierType.Easier) {
				this.currentType = JoggernautsModifierType.Zachmode;
			} else {
				// Mirror of SetNextType: Easier wraps to Zachmode, otherwise one step back.
				this.currentType -= 1;
			}
		}

		/// <summary>
		/// Bands: below 0.75 is Half, below 1 ThreeQuarters, below 1.5 Normal, below 2 OneAndAHalf,
		/// else Double; e.g. 1.2 gives Normal.
		/// </summary>
		public static JogModSpeedTypes SpeedTypeFromFloat(float typeFloat) {
			if (typeFloat < 0.75f) {
				return JogModSpeedTypes.Half;
			} else if (typeFloat < 1f) {
				return JogModSpeedTypes.ThreeQuarters;
			} else if (typeFloat < 1.5f) {
				return JogModSpeedTypes.Normal;
			} else if (typeFloat < 2f) {
				return JogModSpeedTypes.OneAndAHalf;
			} else {
				return JogModSpeedTypes.Double;
			}
		}

		/// <summary>
		/// Each returned value falls inside its own band in SpeedTypeFromFloat, so type to float
		/// and back yields the same type; e.g. 0.8 maps back to ThreeQuarters. Unknown types give
		/// 1.
		/// </summary>
		public static float SpeedValueFromType(JogModSpeedTypes type) {
			switch (type) {
				case JogModSpeedTypes.Half:
					return 0.6f;
				case JogModSpeedTypes.ThreeQuarters:
					return 0.8f;
				case JogModSpeedTypes.Normal:
					return 1.0f;
				case JogModSpeedTypes.OneAndAHalf:
					return 1.5f;
				case JogModSpeedTypes.Double:
					return 2.0f;
				default:
					return 1.0f;
			}
		}
	}
	
	/// <summary>
	/// One difficulty type's modifier values. type records which defaults Reset restores, and every
	/// reset clears isChangedFromDefault.
	/// </summary>
	[Serializable]
	public class JoggernautsSaveModifiersValuesData {
		public JoggernautsModifierType type;
		public bool isChangedFromDefault;

		/// <summary>
		/// Initializers match the Normal defaults for hearts and speed; checkpoints starts at the
		/// enum's zero value.
		/// </summary>
		public int numberOfHearts = 5;
		public JoggernautsModifierCheckpoints checkpoints;
		public float gameSpeed = 1f;
		public bool tinyJoggers;
		public bool mirrorLevels;
		public bool silentFilm;
		
		public JoggernautsSaveModifiersValuesData() { }

		public JoggernautsSaveModifiersValuesData(JoggernautsSaveModifiersValuesData toCopy) {
			this.type = toCopy.type;
			this.isChangedFromDefault = toCopy.isChangedFromDefault;
			this.numberOfHearts = toCopy.numberOfHearts;
			this.checkpoints = toCopy.checkpoints;
			this.gameSpeed = toCopy.gameSpeed;
			this.tinyJoggers = toCopy.tinyJoggers;
			this.mirrorLevels = toCopy.mirrorLevels;
			this.silentFilm = toCopy.silentFilm;
		}

		/// <summary>
		/// Only hearts, checkpoints and speed have per-type defaults; tinyJoggers, mirrorLevels and
		/// silentFilm keep their values. An unknown type changes no values but still becomes the
		/// stored type.
		/// </summary>
		public void ResetToType(JoggernautsModifierType resetType) {
			switch (resetType) {
				case JoggernautsModifierType.Easier:
					this.numberOfHearts = 8;
					this.checkpoints = JoggernautsModifierCheckpoints.Half;
					this.gameSpeed = 0.8f;
					break;
				case JoggernautsModifierType.Normal:
					this.numberOfHearts = 5;
					this.checkpoints = JoggernautsModifierCheckpoints.Normal;
					this.gameSpeed = 1f;
					break;
				case JoggernautsModifierType.Risky:
					this.numberOfHearts = 3;
					this.checkpoints = JoggernautsModifierCheckpoints.Half;
					this.gameSpeed = 1.5f;
					break;
				case JoggernautsModifierType.Zachmode:
					this.numberOfHearts = 1;
					this.checkpoints = JoggernautsModifierCheckpoints.Double;
					this.gameSpeed = 2f;
					break;
			}

			this.isChangedFromDefault = false;
			this.type = resetType;
		}

		public void Reset() {
			ResetToType(this.type);
		}

		/// <summary>
		/// Compares only the six gameplay values; type and isChangedFromDefault are ignored, so
		/// equal values under two types compare equal. Speed uses object.Equals on boxed floats,
		/// which is exact equality. A null argument throws when its first field is read.
		/// </summary>
		public bool Equals(JoggernautsSaveModifiersValuesData otherData) {
			if (this.numberOfHearts != otherData.numberOfHearts)
				return false;
			if (this.checkpoints != otherData.checkpoints)
				return false;
			if (!object.Equals (this.gameSpeed, otherData.gameSpeed))
				return false;
			if (this.tinyJoggers != otherData.tinyJoggers)
				return false;
			if (this.mirrorLevels != otherData.mirrorLevels)
				return false;
			if (this.silentFilm != otherData.silentFilm)
				return false;
			return true;
		}

		/// <summary>
		/// Returns a new set already reset to the given type's defaults.
		/// </summary>
		public static JoggernautsSaveModifiersValuesData ValuesDataForType(JoggernautsModifierType type) {
			var ret_val = new JoggernautsSaveModifiersValuesData();
			ret_val.ResetToType(type);
			return ret_val;
		}
	}
}
