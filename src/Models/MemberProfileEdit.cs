/*
 * Holds a member profile for editing and display binding. Each choice is stored as a raw code: an
 * int array for multi-select fields, a nullable int for single-select fields, or a plain string or
 * number. Each choice has a matching Text property that turns the codes into display text through
 * a Dictionary<int, string> lookup table, so those tables must be filled before the text can
 * resolve. Every setter stores its value and then raises change notifications for itself and for
 * each Text property that reads it, so a bound view refreshes both. Bio and SubtitleBio build a
 * short preview and a placeholder from Description.
 */
using OrbiterApp.Helpers;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace OrbiterApp.Models
{
    [JsonObject]
    public class MemberProfileEdit : Member
    {
        #region Enums

        /// <summary>
        /// Lookup tables that map stored codes to display labels. Code outside this class fills
        /// them. While a table is null, the single-select Text properties that use it return null.
        /// </summary>
        public Dictionary<int, string> GendersEnum { get; set; }
        public Dictionary<int, string> InterestedInEnum { get; set; }
        public Dictionary<int, string> RelationshipsEnum { get; set; }
        public Dictionary<int, string> HeightsEnum { get; set; }
        /// <summary>
        /// Unlike the other tables, this one is fixed in code. Because it is expression-bodied,
        /// every read builds a new dictionary, so edits to the returned instance are not kept. Its
        /// labels match the strings that WeightUnitText produces.
        /// </summary>
        public Dictionary<int, string> WeightUnitsEnum => new Dictionary<int, string>()
        {
            {1, "Pounds (lb)" },
            {2, "Kilograms (kg)" }
        };
        public Dictionary<int, string> SocialTagsEnum { get; set; }
        public Dictionary<int, string> LanguagesEnum { get; set; }
        public Dictionary<int, string> EthnicitiesEnum { get; set; }
        public Dictionary<int, string> LookingForEnum { get; set; }
        public Dictionary<int, string> WhatImIntoEnum { get; set; }
        public Dictionary<int, string> CommunityInterestsEnum { get; set; }
        public Dictionary<int, string> SexualInterestsEnum { get; set; }
        public Dictionary<int, string> BodyTypesEnum { get; set; }
        public Dictionary<int, string> BodyPartsEnum { get; set; }
        public Dictionary<int, string> BodyHairEnum { get; set; }
        public Dictionary<int, string> FacialHairEnum { get; set; }

        #endregion

        #region Properties

        private string _email;
        public string Email
        {
            get { return _email; }
            set 
            { 
                _email = value;
                OnPropertyChanged(nameof(Email));
            }
        }
        private DateTime _birthDate;
        public DateTime BirthDate
        {
            get { return _birthDate; }
            set 
            { 
                _birthDate = value;
                OnPropertyChanged(nameof(BirthDate));
                OnPropertyChanged(nameof(BirthDateText));
            }
        }
        private int[] _genders;
        public int[] Genders
        {
            get { return _genders; }
            set 
            { 
                _genders = value;
                OnPropertyChanged(nameof(Genders));
                OnPropertyChanged(nameof(GenderText));
            }
        }
        private int[] _interestedIn;
        public int[] InterestedIn
        {
            get { return _interestedIn; }
            set 
            { 
                _interestedIn = value;
                OnPropertyChanged(nameof(InterestedIn));
                OnPropertyChanged(nameof(InterestedInText));
            }
        }
        /// <summary>
        /// The single-select value. RelationshipText reads it only while UseRelationshipMulti is
        /// false.
        /// </summary>
        private int? _relationship;
        public int? Relationship
        {
            get { return _relationship; }
            set 
            { 
                _relationship = value;
                OnPropertyChanged(nameof(Relationship));
                OnPropertyChanged(nameof(RelationshipText));
            }
        }
        /// <summary>
        /// The multi-select counterpart of Relationship. Both setters raise RelationshipText,
        /// because that getter picks one of the two depending on UseRelationshipMulti.
        /// </summary>
        private int[] _relationships;
        public int[] Relationships
        {
            get { return _relationships; }
            set 
            { 
                _relationships = value;
                OnPropertyChanged(nameof(Relationships));
                OnPropertyChanged(nameof(RelationshipText));
            }
        }
        private int? _heightCm;
        public int? HeightCm
        {
            get { return _heightCm; }
            set 
            { 
                _heightCm = value;
                OnPropertyChanged(nameof(HeightCm));
                OnPropertyChanged(nameof(HeightCmText));
            }
        }
        private int? _weight;
        public int? Weight
        {
            get { return _weight; }
            set 
            { 
                _weight = value;
                OnPropertyChanged(nameof(Weight));
                OnPropertyChanged(nameof(WeightText));
            }
        }
        /// <summary>
        /// Both weight strings append this unit, so changing it raises WeightText and
        /// WeightGoalText as well as its own text.
        /// </summary>
        private string _weightUnit;
        public string WeightUnit
        {
            get { return _weightUnit; }
            set 
            { 
                _weightUnit = value;
                OnPropertyChanged(nameof(WeightUnit));
                OnPropertyChanged(nameof(WeightUnitText));
                OnPropertyChanged(nameof(WeightText));
                OnPropertyChanged(nameof(WeightGoalText));
            }
        }
        private int? _weightGoal;
        public int? WeightGoal
        {
            get { return _weightGoal; }
            set 
            { 
                _weightGoal = value;
                OnPropertyChanged(nameof(WeightGoal));
                OnPropertyChanged(nameof(WeightGoalText));
            }
        }
        private int[] _socialTags;
        public int[] SocialTags
        {
            get { return _socialTags; }
            set 
            { 
                _socialTags = value;
                OnPropertyChanged(nameof(SocialTags));
                OnPropertyChanged(nameof(SocialTagsText));
            }
        }
        /// <summary>
        /// Bio and SubtitleBio are both derived from this value, so both are raised here.
        /// </summary>
        private string _description;
        public string Description
        {
            get { return _description; }
            set 
            { 
                _description = value;
                OnPropertyChanged(nameof(Description));
                OnPropertyChanged(nameof(Bio));
                OnPropertyChanged(nameof(SubtitleBio));
            }
        }
        private int[] _languages;
        public int[] Languages
        {
            get { return _languages; }
            set 
            { 
                _languages = value;
                OnPropertyChanged(nameof(Languages));
                OnPropertyChanged(nameof(LanguagesText));
            }
        }
        private int? _ethnicity;
        public int? Ethnicity
        {
            get { return _ethnicity; }
            set 
            { 
                _ethnicity = value;
                OnPropertyChanged(nameof(Ethnicity));
                OnPropertyChanged(nameof(EthnicityText));
            }
        }
        /// <summary>
        /// The free-text fields have no derived text. Their labels are plain auto-properties that
        /// raise no notification, so a label changed after binding is not pushed to the view.
        /// </summary>
        private string _textField1;
        public string TextField1
        {
            get { return _textField1; }
            set 
            { 
                _textField1 = value;
                OnPropertyChanged(nameof(TextField1));
            }
        }
        public string TextField1_Label { get; set; }
        private string _textField2;
        public string TextField2
        {
            get { return _textField2; }
            set 
            { 
                _textField2 = value;
                OnPropertyChanged(nameof(TextField2));
            }
        }
        public string TextField2_Label { get; set; }
        private string _textField3;
        public string TextField3
        {
            get { return _textField3; }
            set 
            { 
                _textField3 = value;
                OnPropertyChanged(nameof(TextField3));
            }
        }
        public string TextField3_Label { get; set; }
        private int[] _lookingFor;
        public int[] LookingFor
        {
            get { return _lookingFor; }
            set 
            { 
                _lookingFor = value;
                OnPropertyChanged(nameof(LookingFor));
                OnPropertyChanged(nameof(LookingForText));
            }
        }
        private int[] _whatImInto;
        public int[] WhatImInto
        {
            get { return _whatImInto; }
            set 
            { 
                _whatImInto = value;
                OnPropertyChanged(nameof(WhatImInto));
                OnPropertyChanged(nameof(WhatImIntoText));
            }
        }
        private int[] _communityInterests;
        public int[] CommunityInterests
        {
            get { return _communityInterests; }
            set 
            { 
                _communityInterests = value;
                OnPropertyChanged(nameof(CommunityInterests));
                OnPropertyChanged(nameof(CommunityInterestsText));
            }
        }
        private int[] _sexualInterests;
        public int[] SexualInterests
        {
            get { return _sexualInterests; }
            set 
            { 
                _sexualInterests = value;
                OnPropertyChanged(nameof(SexualInterests));
                OnPropertyChanged(nameof(SexualInterestsText));
            }
        }
        private int[] _bodyTypesLiked;
        public int[] BodyTypesLiked
        {
            get { return _bodyTypesLiked; }
            set 
            { 
                _bodyTypesLiked = value;
                OnPropertyChanged(nameof(BodyTypesLiked));
                OnPropertyChanged(nameof(BodyTypesLikedText));
            }
        }
        private int[] _bodyPartsLiked;
        public int[] BodyPartsLiked
        {
            get { return _bodyPartsLiked; }
            set 
            { 
                _bodyPartsLiked = value;
                OnPropertyChanged(nameof(BodyPartsLiked));
                OnPropertyChanged(nameof(BodyPartsLikedText));
            }
        }
        private int? _bodyType;
        public int? BodyType
        {
            get { return _bodyType; }
            set 
            { 
                _bodyType = value;
                OnPropertyChanged(nameof(BodyType));
                OnPropertyChanged(nameof(BodyTypeText));
            }
        }
        private int? _bodyHair;
        public int? BodyHair
        {
            get { return _bodyHair; }
            set 
            { 
                _bodyHair = value;
                OnPropertyChanged(nameof(BodyHair));
                OnPropertyChanged(nameof(BodyHairText));
            }
        }
        private int? _facialHair;
        public int? FacialHair
        {
            get { return _facialHair; }
            set 
            { 
                _facialHair = value;
                OnPropertyChanged(nameof(FacialHair));
                OnPropertyChanged(nameof(FacialHairText));
            }
        }

        /// <summary>
        /// These feature flags raise no change notification. Changing UseRelationshipMulti does not
        /// by itself refresh RelationshipText or IsNotRelationshipMulti.
        /// </summary>
        public bool UseGenderTags { get; set; }
        public bool UseSexualityTags { get; set; }
        public bool UseRelationshipMulti { get; set; }
        public bool WeightHistoryFeatures { get; set; }

        public bool UseBodyFacialHair { get; set; }

        public bool Use100LevelKinkTags { get; set; }
        public bool Use200LevelKinkTags { get; set; }

        #endregion

        #region Text

        /// <summary>
        /// Example: a BirthDate on the 3rd of March in 1990 gives "March 03, 1990". The dd
        /// specifier keeps the leading zero, and the month name follows the current culture.
        /// </summary>
        public string BirthDateText
        {
            // A birth date is a calendar date, so it is formatted as it is, with no time zone
            // conversion that could move it to the day before.
            get { return BirthDate.ToString("MMMM dd, yyyy"); }
        }
        public string InterestedInText
        {
            get { return InterestedIn?.ToTextFromEnum(InterestedInEnum); }
        }
        public string GenderText
        {
            get { return Genders?.ToTextFromEnum(GendersEnum); }
        }
        public string RelationshipText
        {
            get 
            {
                if (!UseRelationshipMulti)
                {
                    // FirstOrDefault on a dictionary returns a default KeyValuePair when no key
                    // matches, and its Value is null. A null Relationship never equals an int key,
                    // so an unset value also gives null.
                    return RelationshipsEnum?.FirstOrDefault(e => e.Key == Relationship).Value;
                }
                else
                {
                    return Relationships?.ToTextFromEnum(RelationshipsEnum);
                }
            }
        }
        /// <summary>
        /// This uses the same lookup pattern as the single relationship. The text is null when
        /// HeightCm is unset, when it is not a key in HeightsEnum, or when the table is null.
        /// </summary>
        public string HeightCmText
        {
            get { return HeightsEnum?.FirstOrDefault(e => e.Key == HeightCm).Value; }
        }
        public string WeightText
        {
            // A null value interpolates as an empty string. Example: Weight 180 with unit "lb"
            // gives "180 lb", but a null Weight gives " lb", with a leading space.
            get { return $"{Weight} {WeightUnit}"; }
        }
        public string WeightGoalText
        {
            get { return $"{WeightGoal} {WeightUnit}"; }
        }
        public string WeightUnitText
        {
            // Only the exact string "lb" shows pounds. Any other unit, including null, shows
            // "Kilograms (kg)".
            get { return WeightUnit == "lb" ? "Pounds (lb)" : "Kilograms (kg)"; }
        }
        public string SocialTagsText
        {
            get { return SocialTags?.ToTextFromEnum(SocialTagsEnum); }
        }
        public string LanguagesText
        {
            get { return Languages?.ToTextFromEnum(LanguagesEnum); }
        }
        public string EthnicityText
        {
            get { return EthnicitiesEnum?.FirstOrDefault(e => e.Key == Ethnicity).Value; }
        }
        public string LookingForText
        {
            get { return LookingFor?.ToTextFromEnum(LookingForEnum); }
        }
        public string WhatImIntoText
        {
            get { return WhatImInto?.ToTextFromEnum(WhatImIntoEnum); }
        }
        public string CommunityInterestsText
        {
            get { return CommunityInterests?.ToTextFromEnum(CommunityInterestsEnum); }
        }
        public string SexualInterestsText
        {
            get { return SexualInterests?.ToTextFromEnum(SexualInterestsEnum); }
        }
        public string BodyTypesLikedText
        {
            get { return BodyTypesLiked?.ToTextFromEnum(BodyTypesEnum); }
        }
        public string BodyPartsLikedText
        {
            get { return BodyPartsLiked?.ToTextFromEnum(BodyPartsEnum); }
        }
        public string BodyTypeText
        {
            get { return BodyTypesEnum?.FirstOrDefault(e => e.Key == BodyType).Value; }
        }
        public string BodyHairText
        {
            get { return BodyHairEnum?.FirstOrDefault(e => e.Key == BodyHair).Value; }
        }
        public string FacialHairText
        {
            get { return FacialHairEnum?.FirstOrDefault(e => e.Key == FacialHair).Value; }
        }
        /// <summary>
        /// This is the inverse of the flag, for bindings that need a true value to show the
        /// single-select control.
        /// </summary>
        public bool IsNotRelationshipMulti => !UseRelationshipMulti;

        public string SubtitleBio
        {
            get 
            {
                // The prompt appears only when Description is null, empty or all whitespace;
                // otherwise the result is null. This lets the view show it as a placeholder only
                // while there is no bio.
                return string.IsNullOrEmpty(Description?.Trim()) ? "Tell us about yourself..." : null; 
            }
        }

        /// <summary>
        /// Builds a preview from Description by splitting it into pieces at line breaks and at ".
        /// ", then joining the pieces back with sentence punctuation until the text passes 150
        /// characters.
        /// </summary>
        public string Bio
        {
            get
            {
                var sb = new StringBuilder();
                // The leading whitespace is trimmed first so the first piece does not start with
                // spaces. A null Description leaves sentences null, and the getter then returns an
                // empty string.
                var sentences = Description?.TrimStart().Split(new []
                    { 
                        "\n",
                        ". " 
                    }, System.StringSplitOptions.RemoveEmptyEntries);
                if (sentences?.Any() == true)
                {
                    foreach (var item in sentences)
                    {
                        // TrimEnd removes trailing spaces and line breaks. A piece made only of
                        // whitespace becomes empty, and LastOrDefault then gives '\0'.
                        var sentence = item.TrimEnd();
                        var lastChar = sentence.ToCharArray().LastOrDefault();
                        sb.Append(sentence);
                        if (lastChar != '\n')
                        {
                            if (char.IsLetterOrDigit(lastChar))
                            {
                                sb.Append(". ");
                            }
                            else
                            {
                                sb.Append(" ");
                            }
                        }
                        // The length is checked only after a whole piece has been appended. The
                        // result can therefore run past 150 characters by up to one piece, but no
                        // more pieces are added after that.
                        if (sb.Length > 150)
                        {
                            break;
                        }
                    }
                }
                return sb.ToString();
            }
        }
        #endregion
    }
}
