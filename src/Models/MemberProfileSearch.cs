/*
 * Extends the edit model with search criteria: age, height, weight and BMI ranges, multi-select
 * lists of relationships, ethnicities, body types and hair, a location, and option flags. It
 * reuses the inherited lookup tables for its text. Each setter raises its own Text property,
 * following the base class pattern. The weight range can also be read in pounds whatever unit was
 * entered.
 */
using OrbiterApp.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace OrbiterApp.Models
{
    public class MemberProfileSearch : MemberProfileEdit
    {
        public bool IsMyTypeFilter { get; set; }
        /// <summary>
        /// This table is fixed but settable, and it is created once per instance rather than on
        /// every read. OptionsText looks up the codes stored in Options against it.
        /// </summary>
        public Dictionary<int, string> OptionsEnum { get; set; } = new Dictionary<int, string>()
        {
            { 1, "With Photos" },
            { 2, "With Private Photos" },
            { 3, "Currently Online" },
            { 4, "Recently Online (last 30 days)" },
            { 5, "New Members (last 30 days)" },
            { 6, "My Followers" },
            { 7, "I'm Following" },
            { 8, "I'm their body type" }
        };
        private int? _ageMin;
        public int? AgeMin
        {
            get { return _ageMin; }
            set
            {
                _ageMin = value;
                OnPropertyChanged(nameof(AgeMin));
                OnPropertyChanged(nameof(AgeMinText));
            }
        }
        private int? _ageMax;
        public int? AgeMax
        {
            get { return _ageMax; }
            set
            {
                _ageMax = value;
                OnPropertyChanged(nameof(AgeMax));
                OnPropertyChanged(nameof(AgeMaxText));
            }
        }
        private int? _minHeight;
        public int? MinHeight
        {
            get { return _minHeight; }
            set
            {
                _minHeight = value;
                OnPropertyChanged(nameof(MinHeight));
                OnPropertyChanged(nameof(MinHeightText));
            }
        }
        private int? _maxHeight;
        public int? MaxHeight
        {
            get { return _maxHeight; }
            set
            {
                _maxHeight = value;
                OnPropertyChanged(nameof(MaxHeight));
                OnPropertyChanged(nameof(MaxHeightText));
            }
        }
        private int? _weightMin;
        public int? WeightMin
        {
            get { return _weightMin; }
            set
            {
                _weightMin = value;
                OnPropertyChanged(nameof(WeightMin));
                OnPropertyChanged(nameof(WeightMinText));
            }
        }
        private int? _weightMax;
        public int? WeightMax
        {
            get { return _weightMax; }
            set
            {
                _weightMax = value;
                OnPropertyChanged(nameof(WeightMax));
                OnPropertyChanged(nameof(WeightMaxText));
            }
        }
        private int? _bmiMin;
        public int? BmiMin
        {
            get { return _bmiMin; }
            set
            {
                _bmiMin = value;
                OnPropertyChanged(nameof(BmiMin));
                OnPropertyChanged(nameof(BmiMinText));
            }
        }
        private int? _bmiMax;
        public int? BmiMax
        {
            get { return _bmiMax; }
            set
            {
                _bmiMax = value;
                OnPropertyChanged(nameof(BmiMax));
                OnPropertyChanged(nameof(BmiMaxText));
            }
        }
        /// <summary>
        /// The new keyword hides the base Relationships and gives this class a separate backing
        /// field. It raises RelationshipsText, not the inherited RelationshipText. Code that
        /// reaches the object through a MemberProfileEdit reference reads and writes the base
        /// property instead, and the inherited RelationshipText in multi mode also reads the base
        /// value.
        /// </summary>
        private int[] _relationships;
        public new int[] Relationships
        {
            get { return _relationships; }
            set
            {
                _relationships = value;
                OnPropertyChanged(nameof(Relationships));
                OnPropertyChanged(nameof(RelationshipsText));
            }
        }
        private int[] _ethnicities;
        public int[] Ethnicities
        {
            get { return _ethnicities; }
            set
            {
                _ethnicities = value;
                OnPropertyChanged(nameof(Ethnicities));
                OnPropertyChanged(nameof(EthnicitiesText));
            }
        }
        private int[] _bodyTypes;
        public int[] BodyTypes
        {
            get { return _bodyTypes; }
            set
            {
                _bodyTypes = value;
                OnPropertyChanged(nameof(BodyTypes));
                OnPropertyChanged(nameof(BodyTypesText));
            }
        }
        private int[] _bodyHairs;
        public int[] BodyHairs
        {
            get { return _bodyHairs; }
            set
            {
                _bodyHairs = value;
                OnPropertyChanged(nameof(BodyHairs));
                OnPropertyChanged(nameof(BodyHairsText));
            }
        }
        private int[] _facialHairs;
        public int[] FacialHairs
        {
            get { return _facialHairs; }
            set
            {
                _facialHairs = value;
                OnPropertyChanged(nameof(FacialHairs));
                OnPropertyChanged(nameof(FacialHairsText));
            }
        }
        /// <summary>
        /// PlaceNameText reads only the PlaceName of this object. It is refreshed when the whole
        /// Placemark is replaced, not when its members change.
        /// </summary>
        private CustomPlacemark _placemark;
        public CustomPlacemark Placemark
        {
            get { return _placemark; }
            set
            {
                _placemark = value;
                OnPropertyChanged(nameof(Placemark));
                OnPropertyChanged(nameof(PlaceNameText));
            }
        }
        private int[] _options;
        public int[] Options
        {
            get { return _options; }
            set
            {
                _options = value;
                OnPropertyChanged(nameof(Options));
                OnPropertyChanged(nameof(OptionsText));
            }
        }
        /// <summary>
        /// IsMyTypeFilter is a plain auto-property that raises nothing. These two derived flags are
        /// therefore not refreshed in a bound view when it changes.
        /// </summary>
        public bool IsNotMyTypeFilter => !IsMyTypeFilter;

        public bool UseBodyFacialHairAndNotMyTypeFilter => !IsMyTypeFilter && UseBodyFacialHair;
        #region Text
        /// <summary>
        /// An unset value interpolates to an empty string, not to "0".
        /// </summary>
        public string AgeMinText
        {
            get { return $"{AgeMin}"; }
        }
        public string AgeMaxText
        {
            get { return $"{AgeMax}"; }
        }
        /// <summary>
        /// This uses the inherited HeightsEnum table. The text is null when the bound is unset or
        /// when it is not a key in the table.
        /// </summary>
        public string MinHeightText
        {
            get { return HeightsEnum?.FirstOrDefault(e => e.Key == MinHeight).Value; }
        }
        public string MaxHeightText
        {
            get { return HeightsEnum?.FirstOrDefault(e => e.Key == MaxHeight).Value; }
        }
        /// <summary>
        /// Unlike the inherited WeightText, an unset bound gives "" rather than a bare unit. The
        /// base WeightUnit setter does not raise these two properties, so they do not refresh when
        /// the unit changes.
        /// </summary>
        public string WeightMinText => WeightMin.HasValue ? $"{WeightMin} {WeightUnit}" : "";
        public string WeightMaxText => WeightMax.HasValue ? $"{WeightMax} {WeightUnit}" : "";
        public string BmiMinText
        {
            get { return $"{BmiMin}"; }
        }
        public string BmiMaxText
        {
            get { return $"{BmiMax}"; }
        }
        /// <summary>
        /// Any unit other than "lb" is treated as kilograms and divided by 0.45359237 kg per pound.
        /// The cast truncates toward zero, so 80 kg gives 176.37 and then 176. A null bound stays
        /// null, because the division is lifted.
        /// </summary>
        public int? WeightMinInPounds => WeightUnit == "lb" ? WeightMin : (int?)(WeightMin / 0.45359237);
        public int? WeightMaxInPounds => WeightUnit == "lb" ? WeightMax : (int?)(WeightMax / 0.45359237);
        public string RelationshipsText => Relationships?.ToTextFromEnum(RelationshipsEnum);
        public string EthnicitiesText => Ethnicities?.ToTextFromEnum(EthnicitiesEnum);
        public string BodyTypesText => BodyTypes?.ToTextFromEnum(BodyTypesEnum);
        public string BodyHairsText => BodyHairs?.ToTextFromEnum(BodyHairEnum);
        public string FacialHairsText => FacialHairs?.ToTextFromEnum(FacialHairEnum);
        public string OptionsText => Options?.ToTextFromEnum(OptionsEnum);
        public string PlaceNameText => Placemark?.PlaceName;
        #endregion

    }
}
