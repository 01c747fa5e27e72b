/*
 * Plain data holder for one criterion of an article, with no logic. CriteriaId is numeric while
 * SuccessorCriteriaId and MatchesSearchQuery are kept as strings, and RawValue sits beside
 * FormattedValue.
 */
namespace JSON.GTA.Ali.Entity
{
    public class CarmodelGetArticleArticleCriteria
    {
        public string RawValue { get; set; }
        public string CriteriaUnitDescription { get; set; }
        public bool ImmediateDisplay { get; set; }
        public string CriteriaDescription { get; set; }
        public long CriteriaId { get; set; }
        public bool Interval { get; set; }
        public string SuccessorCriteriaId { get; set; }
        public string CriteriaAbbrDescription { get; set; }
        public string FormattedValue { get; set; }
        public string CriteriaType { get; set; }
        public bool Mandatory { get; set; }
        public string MatchesSearchQuery { get; set; }
    }
}
