/*
 * Computes a CornerRadius for an element from two attached properties: Corner chooses which
 * corners are rounded, and Size chooses how large the radius is. The result is stored in the
 * SizeCornerRadius attached property. A change to either Corner or Size runs
 * SetElementCornerRadius, so the outcome is the same whichever of the two is set first. When the
 * element is a Border, the result is also written to its CornerRadius. The class derives from
 * Behavior, but its attach hooks do nothing; the attached properties and their callbacks work on
 * any DependencyObject by themselves.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace DranoVan.Windows.Base
{
    public class CornerAttachedProperty : Behavior<FrameworkElement>
    {
        /// <summary>
        /// These three presets supply the source radii in SetElementCornerRadius and the defaults
        /// of the SizeSmall/SizeNormal/SizeBig properties. They must stay above the
        /// DependencyProperty fields, because static initializers run in text order. If they were
        /// moved below, the metadata would be registered with default(CornerRadius), which is all
        /// zeros. Small is 0 on every corner, while Normal and Big are both a uniform 4.
        /// </summary>
        private static CornerRadius SmallCornerRadius = new CornerRadius(0);
        private static CornerRadius NormalCornerRadius = new CornerRadius(4);
        private static CornerRadius BigCornerRadius = new CornerRadius(4);

		#region Corner
		/// <summary>
		/// Names the corners that receive rounding, and any corner not named gets 0. All rounds
		/// four corners, each side rounds its two adjacent corners, the diagonal names round one
		/// corner, and None rounds no corners.
		/// </summary>
		public enum CornerEnum
		{
			None,
			All,
			Left,
			Top,
			Right,
			Bottom,
			TopLeft,
			TopRight,
			BottomRight,
			BottomLeft,
		}

		/// <summary>
		/// The default is None, and WPF calls the changed callback only when the effective value
		/// changes. So an element without Corner, or with None set explicitly on a fresh element,
		/// never triggers a recompute: its SizeCornerRadius and any Border radius stay untouched.
		/// </summary>
		public static readonly DependencyProperty CornerProperty =
			DependencyProperty.RegisterAttached("Corner",
												typeof(CornerEnum),
												typeof(CornerAttachedProperty),
												new PropertyMetadata(CornerEnum.None, CornerProperty_PropertyChanged));

		public static void SetCorner(DependencyObject element, CornerEnum value)
		{
			element.SetValue(CornerProperty, value);
		}

		public static CornerEnum GetCorner(DependencyObject element)
		{
			return (CornerEnum)element.GetValue(CornerProperty);
		}

		/// <summary>
		/// The method recomputes from the current Corner and Size rather than from e.NewValue,
		/// which lets this callback and the Size callback share one routine.
		/// </summary>
		private static void CornerProperty_PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
		{
			SetElementCornerRadius(obj);
		}
        #endregion

        #region Size
        /// <summary>
        /// Chooses which preset radius supplies the rounded corners.
        /// </summary>
        public enum SizeEnum
        {
            Small,
			Normal,
            Big,
        }

        /// <summary>
        /// The default is Small, and Small is 0, so a Corner set alone yields no rounding. For
        /// example, Corner=Top alone gives (0,0,0,0); setting Size=Normal afterwards recomputes it
        /// to (4,4,0,0).
        /// </summary>
        public static readonly DependencyProperty SizeProperty =
           DependencyProperty.RegisterAttached("Size",
                                               typeof(SizeEnum),
                                               typeof(CornerAttachedProperty),
                                               new PropertyMetadata(SizeEnum.Small, SizeProperty_PropertyChanged));

        public static void SetSize(DependencyObject element, SizeEnum value)
        {
            element.SetValue(SizeProperty, value);
        }

        public static SizeEnum GetSize(DependencyObject element)
        {
            return (SizeEnum)element.GetValue(SizeProperty);
        }

        private static void SizeProperty_PropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            SetElementCornerRadius(obj);
        }
        #endregion

        #region SizeCornerRadius
        /// <summary>
        /// Holds the output of SetElementCornerRadius, so elements other than Border can read the
        /// computed radius through GetSizeCornerRadius or a binding. It starts at 0 on every
        /// corner.
        /// </summary>
        public static readonly DependencyProperty SizeCornerRadiusProperty =
           DependencyProperty.RegisterAttached("SizeCornerRadius",
                                               typeof(CornerRadius),
                                               typeof(CornerAttachedProperty),
                                               new PropertyMetadata(new CornerRadius(0)));

        public static void SetSizeCornerRadius(DependencyObject element, CornerRadius value)
        {
            element.SetValue(SizeCornerRadiusProperty, value);
        }

        public static CornerRadius GetSizeCornerRadius(DependencyObject element)
        {
            return (CornerRadius)element.GetValue(SizeCornerRadiusProperty);
        }
        #endregion

        #region SizeSmallCornerRadius
        /// <summary>
        /// Its default copies the Small preset at registration time. Because CornerRadius is a
        /// struct, a later change to the static field does not change this default.
        /// </summary>
        public static readonly DependencyProperty SizeSmallCornerRadiusProperty =
          DependencyProperty.RegisterAttached("SizeSmallCornerRadius",
                                              typeof(CornerRadius),
                                              typeof(CornerAttachedProperty),
                                              new PropertyMetadata(SmallCornerRadius));

        public static void SetSizeSmallCornerRadius(DependencyObject element, CornerRadius value)
        {
            element.SetValue(SizeSmallCornerRadiusProperty, value);
        }

        public static CornerRadius GetSizeSmallCornerRadius(DependencyObject element)
        {
            return (CornerRadius)element.GetValue(SizeSmallCornerRadiusProperty);
        }
        #endregion

        #region SizeNormalCornerRadius
        /// <summary>
        /// Its default copies the Normal preset at registration time.
        /// </summary>
        public static readonly DependencyProperty SizeNormalCornerRadiusProperty =
          DependencyProperty.RegisterAttached("SizeNormalCornerRadius",
                                              typeof(CornerRadius),
                                              typeof(CornerAttachedProperty),
                                              new PropertyMetadata(NormalCornerRadius));

        public static void SetSizeNormalCornerRadius(DependencyObject element, CornerRadius value)
        {
            element.SetValue(SizeNormalCornerRadiusProperty, value);
        }

        public static CornerRadius GetSizeNormalCornerRadius(DependencyObject element)
        {
            return (CornerRadius)element.GetValue(SizeNormalCornerRadiusProperty);
        }
        #endregion

        #region SizeBigCornerRadius
        /// <summary>
        /// Its default copies the Big preset at registration time.
        /// </summary>
        public static readonly DependencyProperty SizeBigCornerRadiusProperty =
          DependencyProperty.RegisterAttached("SizeBigCornerRadius",
                                              typeof(CornerRadius),
                                              typeof(CornerAttachedProperty),
                                              new PropertyMetadata(BigCornerRadius));

        public static void SetSizeBigCornerRadius(DependencyObject element, CornerRadius value)
        {
            element.SetValue(SizeBigCornerRadiusProperty, value);
        }

        public static CornerRadius GetSizeBigCornerRadius(DependencyObject element)
        {
            return (CornerRadius)element.GetValue(SizeBigCornerRadiusProperty);
        }
        #endregion

        /// <summary>
        /// Copies the chosen preset's values into the corners named by Corner and sets the rest to
        /// 0. The CornerRadius constructor takes its arguments in the order topLeft, topRight,
        /// bottomRight, bottomLeft. SizeCornerRadius is written before the Border check, so every
        /// DependencyObject receives the result.
        /// </summary>
        private static void SetElementCornerRadius(DependencyObject obj)
        {
            var corner = GetCorner(obj);

            // A Corner or Size value outside the declared members, such as one cast from an
            // integer, matches no case. SizeCornerRadius then keeps its previous value, and a
            // Border is given that previous value.
            switch (corner)
            {
                // All copies the preset whole; for example, Normal gives 4 on each corner.
                case CornerEnum.All:

                    switch (GetSize(obj))
                    {
                        case SizeEnum.Small:
                            SetSizeCornerRadius(obj, SmallCornerRadius);
                            break;
                        case SizeEnum.Normal:
                            SetSizeCornerRadius(obj, NormalCornerRadius);
                            break;
                        case SizeEnum.Big:
                            SetSizeCornerRadius(obj, BigCornerRadius);
                            break;
                    }

                    break;
				// For example, Top with Size Big gives (4,4,0,0).
				case CornerEnum.Top:
                    switch (GetSize(obj))
                    {
                        case SizeEnum.Small:
                            SetSizeCornerRadius(obj, new CornerRadius(SmallCornerRadius.TopLeft, SmallCornerRadius.TopRight, 0, 0));
                            break;
                        case SizeEnum.Normal:
                            SetSizeCornerRadius(obj, new CornerRadius(NormalCornerRadius.TopLeft, NormalCornerRadius.TopRight, 0, 0));
                            break;
                        case SizeEnum.Big:
                            SetSizeCornerRadius(obj, new CornerRadius(BigCornerRadius.TopLeft, BigCornerRadius.TopRight, 0, 0));
                            break;
                    }
                    
                    break;
				// Bottom fills only the third and fourth positions; for example, Normal gives
				// (0,0,4,4).
				case CornerEnum.Bottom:
                    switch (GetSize(obj))
                    {
                        case SizeEnum.Small:
                            SetSizeCornerRadius(obj, new CornerRadius(0, 0, SmallCornerRadius.BottomRight, SmallCornerRadius.BottomLeft));
                            break;
                        case SizeEnum.Normal:
                            SetSizeCornerRadius(obj, new CornerRadius(0, 0, NormalCornerRadius.BottomRight, NormalCornerRadius.BottomLeft));
                            break;
                        case SizeEnum.Big:
                            SetSizeCornerRadius(obj, new CornerRadius(0, 0, BigCornerRadius.BottomRight, BigCornerRadius.BottomLeft));
                            break;
                    }
                  
                    break;
				// For example, Left with Normal gives (4,0,0,4).
				case CornerEnum.Left:
                    switch (GetSize(obj))
                    {
                        case SizeEnum.Small:
                            SetSizeCornerRadius(obj, new CornerRadius(SmallCornerRadius.TopLeft, 0, 0, SmallCornerRadius.BottomLeft));
                            break;
                        case SizeEnum.Normal:
                            SetSizeCornerRadius(obj, new CornerRadius(NormalCornerRadius.TopLeft, 0, 0, NormalCornerRadius.BottomLeft));
                            break;
                        case SizeEnum.Big:
                            SetSizeCornerRadius(obj, new CornerRadius(BigCornerRadius.TopLeft, 0, 0, BigCornerRadius.BottomLeft));
                            break;
                    }
                 
                    break;
				// For example, Right with Big gives (0,4,4,0).
				case CornerEnum.Right:
                    switch (GetSize(obj))
                    {
                        case SizeEnum.Small:
                            SetSizeCornerRadius(obj, new CornerRadius(0, SmallCornerRadius.TopRight, SmallCornerRadius.BottomRight, 0));
                            break;
                        case SizeEnum.Normal:
                            SetSizeCornerRadius(obj, new CornerRadius(0, NormalCornerRadius.TopRight, NormalCornerRadius.BottomRight, 0));
                            break;
                        case SizeEnum.Big:
                            SetSizeCornerRadius(obj, new CornerRadius(0, BigCornerRadius.TopRight, BigCornerRadius.BottomRight, 0));
                            break;
                    }
                    
                    break;
				// For example, TopLeft with Normal gives (4,0,0,0).
				case CornerEnum.TopLeft:
                    switch (GetSize(obj))
                    {
                        case SizeEnum.Small:
                            SetSizeCornerRadius(obj, new CornerRadius(SmallCornerRadius.TopLeft, 0, 0, 0));
                            break;
                        case SizeEnum.Normal:
                            SetSizeCornerRadius(obj, new CornerRadius(NormalCornerRadius.TopLeft, 0, 0, 0));
                            break;
                        case SizeEnum.Big:
                            SetSizeCornerRadius(obj, new CornerRadius(BigCornerRadius.TopLeft, 0, 0, 0));
                            break;
                    }
                  
                    break;
				case CornerEnum.TopRight:
                    switch (GetSize(obj))
                    {
                        case SizeEnum.Small:
                            SetSizeCornerRadius(obj, new CornerRadius(0, SmallCornerRadius.TopRight, 0, 0));
                            break;
                        case SizeEnum.Normal:
                            SetSizeCornerRadius(obj, new CornerRadius(0, NormalCornerRadius.TopRight, 0, 0));
                            break;
                        case SizeEnum.Big:
                            SetSizeCornerRadius(obj, new CornerRadius(0, BigCornerRadius.TopRight, 0, 0));
                            break;
                    }
                
                    break;
				// BottomLeft fills only the fourth position; for example, Big gives (0,0,0,4).
				case CornerEnum.BottomLeft:
                    switch (GetSize(obj))
                    {
                        case SizeEnum.Small:
                            SetSizeCornerRadius(obj, new CornerRadius(0, 0, 0, SmallCornerRadius.BottomLeft));
                            break;
                        case SizeEnum.Normal:
                            SetSizeCornerRadius(obj, new CornerRadius(0, 0, 0, NormalCornerRadius.BottomLeft));
                            break;
                        case SizeEnum.Big:
                            SetSizeCornerRadius(obj, new CornerRadius(0, 0, 0, BigCornerRadius.BottomLeft));
                            break;
                    }

                    break; 
                case CornerEnum.BottomRight:
                    switch (GetSize(obj))
                    {
                        case SizeEnum.Small:
                            SetSizeCornerRadius(obj, new CornerRadius(0, 0, SmallCornerRadius.BottomRight, 0));
                            break;
                        case SizeEnum.Normal:
                            SetSizeCornerRadius(obj, new CornerRadius(0, 0, NormalCornerRadius.BottomRight, 0));
                            break;
                        case SizeEnum.Big:
                            SetSizeCornerRadius(obj, new CornerRadius(0, 0, BigCornerRadius.BottomRight, 0));
                            break;
                    }
                    
                    break;
				// Every size gives zero on all corners here, so setting Corner back to None clears
				// any rounding applied earlier.
				case CornerEnum.None:

					switch (GetSize(obj))
					{
                        case SizeEnum.Small:
                            SetSizeCornerRadius(obj, new CornerRadius(0));
                            break;
                        case SizeEnum.Normal:
                            SetSizeCornerRadius(obj, new CornerRadius(0));
                            break;
                        case SizeEnum.Big:
                            SetSizeCornerRadius(obj, new CornerRadius(0));
                            break;
                    }

                    break;
			}

			// Only a Border has its CornerRadius overwritten; for any other element the work ends
			// with the attached value. A radius set directly on a Border is replaced each time
			// Corner or Size changes.
			var sender = obj as System.Windows.Controls.Border;

			if (sender == null)
				return;

			var value = GetSizeCornerRadius(obj);

			sender.CornerRadius = value;
		}

		/// <summary>
		/// Attaching adds nothing, because the radius logic runs from the attached property
		/// callbacks whether or not the behavior is attached.
		/// </summary>
		protected override void OnAttached()
		{
		}

		protected override void OnDetaching()
		{
		}
    }
}
