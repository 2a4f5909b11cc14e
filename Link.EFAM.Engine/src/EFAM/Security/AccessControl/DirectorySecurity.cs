using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Link.EFAM.Security.AccessControl
{
	/// <summary>
	/// The access rules of one folder, at most one per account.
	/// </summary>
	public sealed class DirectorySecurity
	{
		private List<FileSystemAccessRule> m_rules = new List<FileSystemAccessRule>();

		/// <summary>
		/// Replaces the rule of the same account, or adds the rule when that account has none.
		/// </summary>
		public void SetAccessRule(FileSystemAccessRule rule)
		{
			if (rule == null)
			{
				throw new ArgumentNullException("rule");
			}

			int index = m_rules.FindIndex(delegate(FileSystemAccessRule each) { return each.Identity.Equals(rule.Identity); });

			if (index >= 0)
			{
				m_rules[index] = rule;
			}
			else
			{
				m_rules.Add(rule);
			}
		}

		public ReadOnlyCollection<FileSystemAccessRule> GetAccessRules()
		{
			return m_rules.AsReadOnly();
		}
	}
}
