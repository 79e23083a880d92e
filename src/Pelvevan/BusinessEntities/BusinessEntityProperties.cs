using System.Collections.Generic;

namespace Pelvevan.BusinessEntities;

/// <summary>
/// The fields of a business entity record.
/// </summary>
public class BusinessEntityProperties : List<BusinessEntityProperty>
{
}
