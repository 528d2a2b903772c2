/*
 * Property-only contracts for dictionary entries, organisms and specimens, with no behaviour of
 * their own. An organism carries its group, genus and another group code with names alongside its
 * own code. A specimen carries its parent class's code, names, comment and display orders next to
 * its own fields.
 */
namespace Elledex.Convention.Models
{
    public interface IDictionaryItem
    {
        long? InnerCode { get; set; }

        string Code { get; set; }

        string Name { get; set; }

        /// <summary>
        /// Get-only, unlike the other text members, so an implementation builds this value itself
        /// and callers cannot assign it.
        /// </summary>
        string DisplayName { get; }

        string Comment { get; set; }
    }

    public interface IOrganismModel
    {
        long Id { get; set; }

        string Code { get; set; }

        string Name { get; set; }

        string LocalName { get; set; }

        string DisplayName { get; set; }

        string OrgType { get; set; }

        string OrgGroup { get; set; }

        string OrgGroupName { get; set; }

        string OrgGroupLocalName { get; set; }

        string OrgGenusCode { get; set; }

        string OrgGenusName { get; set; }

        string CamsGroup { get; set; }

        string CamsGroupName { get; set; }
    }

    public interface ISpecimenModel
    {
        long Id { get; set; }

        string ClassCode { get; set; }

        string ClassName { get; set; }

        string ClassLocalName { get; set; }

        string ClassDisplayName { get; set; }

        string ClassComment { get; set; }

        long ClassDisplayOrder1 { get; set; }

        /// <summary>
        /// Nullable, while ClassDisplayOrder1 is not, so a class may have no secondary order.
        /// </summary>
        long? ClassDisplayOrder2 { get; set; }

        string Code { get; set; }

        string Name { get; set; }

        string LocalName { get; set; }

        string DisplayName { get; set; }

        long DisplayOrder { get; set; }
    }
}
