/*
 * A text run tied to a syntax tree node that colours its background by state. Hover takes
 * precedence over highlight, and with neither set the run returns to its inherited background.
 */
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using VBParser;

namespace EVLAFEN.DejaVu.GUI
{
	public class TreeItemRun : Run
	{
		private bool _isHighLighted;
		private bool _isHovered;

		public TreeItemRun(string text, Tree node)
			: base(text)
		{
			Node = node;
		}

		public Tree Node { get; private set; }

		public bool IsHighLighted
		{
			get { return _isHighLighted; }
			set
			{
				// An unchanged value skips the repaint.
				if (_isHighLighted == value)
				{
					return;
				}
				_isHighLighted = value;
				UpdateBackground();
			}
		}

		public bool IsHovered
		{
			get { return _isHovered; }
			set
			{
				if (_isHovered == value)
				{
					return;
				}
				_isHovered = value;
				UpdateBackground();
			}
		}

		public void UpdateBackground()
		{
			SetValue(BackgroundProperty, Brushes.White);
			if (_isHovered)
			{
				SetValue(BackgroundProperty, Brushes.DarkOliveGreen);
				return;
			}
			if (_isHighLighted)
			{
				SetValue(BackgroundProperty, Brushes.CornflowerBlue);
				return;
			}
			// Clearing the local value, rather than setting a brush, lets a style or inherited
			// background show again.
			ClearValue(BackgroundProperty);
		}
	}
}
