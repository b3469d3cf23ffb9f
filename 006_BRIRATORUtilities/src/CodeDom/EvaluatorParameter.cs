/*
 * Holds a named value for the expression evaluator. The name is cleaned on every assignment,
 * whether through the constructor or the setter. ParseValue turns text into a bool, double or
 * DateTime when it parses as one.
 */
using System;
using System.CodeDom;
using System.Text.RegularExpressions;

namespace BRIRATOR.Utilities.CodeDom
{
	public class EvaluatorParameter
	{
		private string name;
		private object value;

		public EvaluatorParameter(string name, object value)
		{
			this.name = EnsureProperName(name);
			this.value = value;
		}

		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				this.name = EnsureProperName(value);
			}
		}

		public object Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
			}
		}

		/// <summary>
		/// Tries bool, then double, then DateTime, using the current culture. Text matching none
		/// stays a string; null stays null.
		/// </summary>
		public static EvaluatorParameter ParseValue(string name, string value)
		{
			object valueAnonymous;
			try
			{
				valueAnonymous = Boolean.Parse(value);
				return new EvaluatorParameter(name, valueAnonymous);
			}
			catch { };

			// This runs only after the bool parse failed, so "True" stays a bool. The parse uses
			// the current culture's number format, so "1,5" can give different doubles on
			// different machines.
			try
			{
				valueAnonymous = Double.Parse(value);
				return new EvaluatorParameter(name, valueAnonymous);
			}
			catch { };

			try
			{
				valueAnonymous = DateTime.Parse(value);
				return new EvaluatorParameter(name, valueAnonymous);
			}
			catch { };

			return new EvaluatorParameter(name, value);
		}

		/// <summary>
		/// Drops every character other than letters, digits and underscore, so "my-var 1" becomes
		/// "myvar1". A null name throws from Regex.Replace.
		/// </summary>
		public static string EnsureProperName(string name)
		{
			return Regex.Replace(name, "\\W", String.Empty);
		}

	}

}
