/*
 * Connects the Gender type with WinForms radio buttons. Each button stores its gender's base value
 * in Tag, so a checked button maps back through Gender.GetByDbValue. The file also picks
 * gender-specific text from a small array of word variants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using SolneTec.DatabaseLayer.Enumerations;

namespace SolneTec.BusinessLayer
{
    public static class GenderTools
    {
        public static List<RadioButton> GetRadioButtons()
        {
            return Gender.GetAll().Select(gender => GetRadioButton(gender)).ToList();
        }

        public static RadioButton GetRadioButton(Gender gender)
        {
            return new RadioButton { Text = gender.ManVrouw, Tag = gender.GetBaseValue(), AutoSize = true };
        }

        public static void CheckRadioButton(IEnumerable<RadioButton> radioButtons, Gender gender)
        {
            // Single throws when no button, or more than one, carries this gender's value. Tag
            // must hold a boxed int, as GetRadioButton sets it.
            var rb = radioButtons.Single(rbt => (int)rbt.Tag == gender.GetBaseValue());
            rb.Checked = true;
        }

        public static Gender GetGenderFromRadioButtons(IEnumerable<RadioButton> radioButtons)
        {
            // With no checked button the result is Unknown; SingleOrDefault throws if several
            // buttons are checked.
            var selected = radioButtons.SingleOrDefault(rb => rb.Checked);
            if (selected == null)
            {
                return Gender.Unknown;
            }

            return Gender.GetByDbValue((int)selected.Tag);
        }

        public static string GetStringFromMvoxArray(string[] mvox, string manVrouwString)
        {
            Gender gender = Gender.GetByManVrouwString(manVrouwString);

            return GetStringFromMvoxArray(mvox, gender);
        }

        /// <summary>
        /// mvox holds 2 to 4 variants: index 0 male, 1 female, an optional 2 as the general form
        /// and an optional 3 for non-binary. For example, ["hij","zij"] with an unknown gender
        /// returns "hij/zij". With a non-empty third entry "hen", that entry is returned instead.
        /// Non-binary with fewer than four entries takes the same fallback.
        /// </summary>
        public static string GetStringFromMvoxArray(string[] mvox, Gender gender)
        {
            if (mvox == null)
            {
                throw new ArgumentNullException(nameof(mvox));
            }
            if (mvox.Length < 2 || mvox.Length > 4)
            {
                throw new ArgumentException($"{nameof(GenderTools)}.{nameof(GetStringFromMvoxArray)}: Unexpected lenght {mvox.Length} of mvox array.");
            }

            if (gender == Gender.Male)
            {
                return mvox[0];
            }
            if (gender == Gender.Female)
            {
                return mvox[1];
            }
            
            if (gender == Gender.NonBinary && mvox.Length >= 4)
            {
                return mvox[3];
            }

            if (mvox.Length <= 2)
            {
                return mvox[0] + "/" + mvox[1];
            }
            if (mvox.Length >= 3 && mvox[2] == "")
            {
                return mvox[0] + "/" + mvox[1];
            }
            else
            {
                return mvox[2];
            }
        }
    }
}
