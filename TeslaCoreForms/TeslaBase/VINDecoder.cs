/*
 * Decodes fixed character positions of a VIN into readable fields held on one shared instance.
 * Decode first resets every field to "unknown", false or 0. It then fills year, model, drive,
 * battery, motor, safety and factory from single characters, mostly through switch tables, and
 * unmatched characters keep the default. ToDict builds a label-to-text dictionary of those fields
 * once per Decode, for display. Because the state is shared, each Decode overwrites whatever a
 * previous caller decoded, so properties must be read after one's own Decode.
 */
using System;
using System.Collections.Generic;
using TeslaCoreForms.TeslaCoreBase;

namespace TeslaCoreForms.TeslaBase
{
    public class VINDecoder : IToDict
    {
        private string _battery;
        private bool _awd;
        private bool _mic;
        private string _carType;
        private string _motor;
        private int _year;
        private string _factory;
        private string _safety;
        private static VINDecoder _instance;
        /// <summary>
        /// Cache for ToDict. Decode sets it back to null so that the next ToDict rebuilds it from
        /// the new values.
        /// </summary>
        private Dictionary<string, string> _todict;

        public string Battery { get => _battery;}
        /// <summary>
        /// Flags and the year are exposed as text through ToString. AWD and MIC therefore read
        /// "True" or "False", and an undecoded year reads "0".
        /// </summary>
        public string AWD { get => _awd.ToString();}
        public string MIC { get => _mic.ToString();}
        public string CarType { get => _carType;}
        public string Motor { get => _motor;}
        public string Year { get => _year.ToString();}
        public string Factory { get => _factory;}
        public string Safety { get => _safety; }

        /// <summary>
        /// One decoder for the whole app, created on first access. The constructor is private and
        /// empty, so fields keep their type defaults until the first Decode.
        /// </summary>
        public static VINDecoder Instance { 
            get {
                if (_instance ==null)
                {
                    _instance = new VINDecoder();
                }
                return _instance;
            } 
        }

        /// <summary>
        /// Returns the same dictionary object on repeated calls until the next Decode. Keys are
        /// display labels, added in a fixed order. If called before any Decode, the text values are
        /// null, the flags "False" and the year "0".
        /// </summary>
        public Dictionary<string, string> ToDict()
        {
            if (_todict==null)
            {
                _todict = new Dictionary<string, string>();
                _todict.Add("Car Type", CarType);
                _todict.Add("Motor", Motor);
                _todict.Add("AWD", AWD);
                _todict.Add("Model Year", Year);
                _todict.Add("Manufactured in", Factory);
                _todict.Add("Battery", Battery);
                _todict.Add("MIC", MIC);
                _todict.Add("Safety", Safety);
            }

            return _todict;
        }

        private VINDecoder()
        {

        }

        public void Decode(string vin)
        {
            // Every field is reset first so that values from a previous VIN never carry over. If
            // decoding throws partway, the fields not yet reached keep these defaults.
            _year = 0;
            _carType = "unknown";
            _awd = false;
            _mic = false;
            _battery = "unknown";
            _motor = "unknown";
            _factory = "unknown";
            _safety = "unknown";
            _todict = null;

            // Any exception is swallowed. Index 10 is the highest one read, so full decoding needs
            // at least 11 characters. A 10-character VIN decodes everything except the factory. A
            // 9-character VIN fails at index 9 and leaves every default, year 0 included. A null
            // vin also throws at once, with the same result.
            try
            {
                //year
                int dig = vin[9];
                // The year comes from the 10th character as a letter: 'A' (65) gives 2010. Letters
                // after 'I', 'O', 'Q' and 'U' move back one year each because those are not used.
                // For example, 'J' (74) gives 2010 + 9 − 1 = 2018, 'K' gives 2019 and 'P' 2023.
                _year = 2010 + dig - 65;
                if (dig > 73) // 'I'
                {
                    _year -= 1;
                }
                if (dig > 79) // 'O'
                {
                    _year -= 1;
                }
                if (dig > 81) // 'Q'
                {
                    _year -= 1;
                }
                // The checks are cumulative. 'V' (86) passes all four and gives 2010 + 21 − 4 =
                // 2027.
                if (dig > 85) // 'U'
                {
                    _year -= 1;
                }


                // The fourth character selects the model. Any other character keeps "unknown".
                switch (vin[3])
                {
                    case 'S':
                        _carType = "Model S";
                        break;
                    case '3':
                        _carType = "Model 3";
                        break;
                    case 'X':
                        _carType = "Model X";
                        break;
                    case 'Y':
                        _carType = "Model Y";
                        break;
                    case 'R':
                        _carType = "Roadster";
                        break;
                }

                // These six codes are exactly those that the motor switch below maps to dual-motor
                // descriptions. AWD therefore agrees with the motor text for every listed code.
                if ((vin[7] == '2') || (vin[7] == '4') || (vin[7] == 'B') || (vin[7] == 'C') || (vin[7] == 'E') || (vin[7] == 'F'))
                {
                    _awd = true;
                }

                // _mic becomes true only for a VIN beginning with "LRW". The comparison is
                // case-sensitive.
                if (vin.StartsWith("LRW"))
                {
                    _mic = true;
                }


                // Seventh character. 'G' is matched but sets nothing, so it leaves the battery
                // "unknown", the same as any unlisted code.
                switch (vin[6])
                {
                    case 'E':
                        _battery = "NMC"; // nickel manganese cobalt
                        break;
                    case 'F':
                        _battery = "LFP"; // lithium iron phosphate
                        break;
                    case 'H':
                        _battery = "High Capacity NMC";
                        break;
                    case 'S':
                        _battery = "Standard NMC";
                        break;
                    case 'V':
                        _battery = "High Capacity NMC"; // (W/ Monocell)
                        break;
                    case 'G':
                        break;
                }

                // Eighth character, the same one tested for AWD above. Codes 'G', 'N' and 'P' put
                // battery-capacity text into the motor field, and unlisted codes keep "unknown".
                switch (vin[7])
                {
                    case '1':
                        _motor = "Single";
                        break;
                    case '2':
                        _motor = "Dual";
                        break;
                    case '3':
                        _motor = "Single performance";
                        break;
                    case '4':
                        _motor = "Dual performance";
                        break;
                    case 'A':
                        _motor = "Single (3)";
                        break;
                    case 'B':
                        _motor = "Dual (3)";
                        break;
                    case 'C':
                        _motor = "Dual performance (3)";
                        break;
                    case 'E':
                        _motor = "Dual (Y)";
                        break;
                    case 'F':
                        _motor = "Dual performance (Y)";
                        break;
                    case 'G':
                        _motor = "Standard Battery (51-60 kWh)";
                        break;
                    case 'N':
                        _motor = "Standard (Battery (81-90 kWh)";
                        break;
                    case 'P':
                        _motor = "Performance (Battery (81-90 kWh))";
                        break;
                }

                // Sixth character. Only this switch has a default, and it restates the reset
                // value. Some codes share the same text: '7' with 'A', and 'B' with 'C'.
                switch (vin[5])
                {
                    case '1':
                        _safety = "Manual Type 2 Seat Belts(Front, Rear*3) With Front Airbags, PODS, Side Inflatable Restraints, Knee Airbags(Front)";
                        break;
                    case '3':
                        _safety = "Manual Type 2 Seat Belts(Front, Rear*2) With Front Airbags, Side Inflatable Restraints, Knee Airbags(FR)";
                        break;
                    case '4':
                        _safety = "Manual Type 2 Seat Belts(Front, Rear*2) With Front Airbags, Side Inflatable Restraints, Knee Airbags(Front)";
                        break;
                    case '5':
                        _safety = "Manual Type 2 Seat Belts(Front, Rear*2) With Front Airbags, Side Inflatable Restraints";
                        break;
                    case '6':
                        _safety = "Manual Type 2 Seat Belts(Front, Rear*3) With Front Airbags, Side Inflatable Restraints";
                        break;
                    case '7':
                        _safety = "Type 2 manual seatbelts(Front, Rear*3) with Front Airbags, Side Inflatable Restraints & Active Hood";
                        break;
                    case '8':
                        _safety = "Type 2 manual seatbelts(Front, Rear*2) with Front Airbags, Side Inflatable Restraints & Active Hood";
                        break;
                    case 'A':
                        _safety = "Type 2 manual seatbelts(Front, Rear*3) with Front Airbags, Side Inflatable Restraints & Active Hood";
                        break;
                    case 'B':
                        _safety = "Manual Type 2 Seat Belts(Front Row, Center Row*2, Third Row*2) With Front Airbags, PODS, Side Inflatable Restraints";
                        break;
                    case 'C':
                        _safety = "Manual Type 2 Seat Belts(Front Row, Center Row*2, Third Row*2) With Front Airbags, PODS, Side Inflatable Restraints";
                        break;
                    case 'D':
                        _safety = "Manual Type 2 Seat Belts(Front Row, Center Row*3) with front airbags.PODS, side inflatable restraints, knee airbags(FR)";
                        break;
                    default:
                        _safety = "unknown";
                        break;
                }


                // The eleventh character gives the factory. Unlisted codes keep "unknown".
                switch (vin[10])
                {
                    case '1':
                        _factory = "USA Menlo Park, CA";
                        break;
                    case '3':
                        _factory = "UK Hethel";
                        break;
                    case 'C':
                        _factory = "China Shanghai";
                        break;
                    case 'F':
                        _factory = "USA Fremont, CA";
                        break;
                    case 'P':
                        _factory = "USA Palo Alto, CA";
                        break;
                    case 'R':
                        _factory = "USA R&D";
                        break;
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
