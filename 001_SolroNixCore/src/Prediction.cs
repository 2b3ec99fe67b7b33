namespace SolroNix.Core
{
    using System.Collections.Generic;

    /// <summary>
    /// One place suggestion of the Google place autocomplete answer.
    /// </summary>
    public class Prediction
    {
        public string description { get; set; }
        public string place_id { get; set; }
        public List<MatchedSubstrings> matched_substrings { get; set; }
        public List<Term> terms { get; set; }
    }
}
