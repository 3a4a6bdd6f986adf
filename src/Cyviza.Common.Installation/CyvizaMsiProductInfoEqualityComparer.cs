/*
 * Treats two product infos as equal exactly when their MSI product codes match, and hashes that
 * code so sets and dictionaries agree with equality.
 */
using System.Collections.Generic;

namespace Cyviza.Common.Installation
{
	public class CyvizaMsiProductInfoEqualityComparer : EqualityComparer<CyvizaMsiProductInfo> {
		public override bool Equals(CyvizaMsiProductInfo x, CyvizaMsiProductInfo y) {
			return x.MsiProductCode == y.MsiProductCode;
		}

		public override int GetHashCode(CyvizaMsiProductInfo obj) {
			return obj.MsiProductCode.GetHashCode();
		}
	}
}
