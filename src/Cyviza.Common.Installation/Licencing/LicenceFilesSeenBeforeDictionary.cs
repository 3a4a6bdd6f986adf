/*
 * Serializable dictionaries whose string keys are compared ignoring case in the invariant culture.
 * The V1 form maps each key to one licence; the other maps it to a sequence of licences.
 */
using System;
using System.Collections.Generic;

namespace Cyviza.Common.Installation.Licencing
{
  [Serializable]
  public class LicenceFilesSeenBeforeDictionary : Dictionary<String, IEnumerable<ProductLicenceInfo>>
  {
    public LicenceFilesSeenBeforeDictionary()
      : base(StringComparer.InvariantCultureIgnoreCase)
    {
    }
  }

  [Serializable]
  public class LicenceFilesSeenBeforeDictionaryV1 : Dictionary<String, ProductLicenceInfo>
  {
    public LicenceFilesSeenBeforeDictionaryV1()
      : base(StringComparer.InvariantCultureIgnoreCase)
    {
    }
  }
}
