/*
 * Represents a number as a double mantissa times ten to a double exponent, so magnitudes far past
 * double's range (exponents like 1e300) can be held, and implements arithmetic, comparison, powers
 * and logarithms on them. Most operations work the same way: mantissas are combined as plain
 * doubles, exponents are added or aligned, and the private MoveBackto1sPlace shifts the mantissa
 * back toward [1,10) while returning the power of ten it moved, which the caller adds to the
 * exponent. Most static operations write into a ref output and take their inputs by value, so an
 * output may also be one of the inputs. ToDecimal caches its double conversion in the struct, and
 * the setters clear that cache. Test runs fixed checks plus a timing loop over CostIntegral, which
 * works in static scratch values.
 */
using System;
using System.Diagnostics;

namespace GameUtils
{
	/// <summary>
	/// A value type: assignment and by-value parameters copy all four fields, so a method changes a
	/// caller's value only through a ref parameter or when called on the caller's own variable.
	/// </summary>
	[Serializable]
	public struct Scienmetic
	{
		/// <summary>
		/// Power of ten. Constructors and Set truncate it to a whole number; FromString stores the
		/// parsed value as is.
		/// </summary>
		public double m_exp;
		/// <summary>
		/// Mantissa, carrying the sign. Arithmetic results are normalized by MoveBackto1sPlace, but
		/// constructors and Set store it unchanged, so 12 with exponent 3 is a valid unnormalized
		/// 12000.
		/// </summary>
		public double m_value;

		/// <summary>
		/// Cache flag for ToDecimal. Any code writing m_value or m_exp directly must also clear it,
		/// or ToDecimal keeps returning the earlier result.
		/// </summary>
		bool m_didCalc;
		double m_decimal;

		/// <summary>
		/// Takes the pair as given with no normalizing; the exponent's fraction is dropped, so (5,
		/// 2.9) means 500.
		/// </summary>
		public Scienmetic(double val, double exp)
		{
			m_exp = Math.Truncate(exp);
			m_value = val;
			m_didCalc = false;
			m_decimal = 0;
		}

		public Scienmetic( Scienmetic val )
		{
			m_exp = val.m_exp;
			m_value = val.m_value;
			m_didCalc = false;
			m_decimal = 0;
		}

		public Scienmetic(double dec)
		{
			// A struct constructor must assign every field before it can call an instance method
			// such as FromDecimal.
			m_exp = m_value = m_decimal = 0;
			m_didCalc = false;
			FromDecimal(dec);
		}

		public override string ToString ()
		{
			// Writes the mantissa, an E, and the exponent with a plus sign when it is zero or
			// positive: mantissa 2 with exponent -20 gives 2E-20, with exponent 3 gives 2E+3.
			return $"{m_value}E{(m_exp  >= 0 ? "+" : "")}{m_exp}";
		}

		public void FromString(string v)
		{
			// ToUpper makes the separator case-insensitive. Text without an E leaves the value
			// unchanged; with several E's only the first two parts are read. A part that fails to
			// parse sets its field to 0, as double.TryParse does, so "2.0E-20" gives 2 and -20 but
			// "xE5" gives 0 and 5.
			string[] split = v.ToUpper().Split('E');

			if(split.Length > 1)
			{
				double.TryParse(split[0], out m_value);
				double.TryParse(split[1], out m_exp);
				m_didCalc = false;
			}
		}

		public void FromDecimal(double d)
		{
			if( !double.IsNaN(d) )
			{
				double abs = Math.Abs(d);
				// Zero is kept away from Log10, which would return negative infinity. For 12000,
				// Log10 is about 4.08, so the exponent is 4 and the mantissa 1.2.
				m_exp = abs == 0 ? 0 : Math.Truncate(Math.Log10(abs));

				// fix for 0.x values. acting like .0001 needs to be 0.0001
				// the reason this is an issue is due to opAdds etc calling Truncate( log(value) )
				// thus 0.x ends up with the same exponent/truncated value as 1.x when, in fact, it needs to be -1.x
				//
				if( m_exp < 0 ) m_exp--;

				// The mantissa comes from the absolute value and the sign is applied afterwards,
				// since Log10 needs a positive input. For 0.05 the exponent ends at -2 and the
				// mantissa at 5.
				m_value = abs / Math.Pow(10,m_exp);
				m_value *= Math.Sign(d);
				m_didCalc = false;
			}
			else
			{
				// The mantissa and exponent are zeroed before the throw, so a caller that catches
				// the exception holds 0 in both.
				m_value = m_exp = 0;
				throw new ArithmeticException("Is Nan");
			}
		}

		public void FromBase10( double value, double exp )
		{
			// Normalizes a mantissa that may lie outside [1,10) and moves the shift into the
			// exponent: (250, 3) becomes 2.5 with exponent 5.
			double expOffset = MoveBackto1sPlace(ref value);
			m_value = value;
			m_exp = Math.Truncate(exp) + expOffset;
			m_didCalc = false;
		}

		public double ToDecimal()
		{
			if( !m_didCalc )
			{
				m_didCalc = true;
				// The exponent is capped at 300 so the power of ten stays within double range;
				// 1E400 comes back as 1e300 rather than infinity. Very negative exponents
				// underflow toward 0.
				m_decimal = m_value * Math.Pow(10, Math.Truncate(Math.Min(300.0f, m_exp)));
			}

			return m_decimal;
		}

		/// <summary>
		/// Copies mantissa and exponent into s and clears its cache; this struct's cached decimal
		/// is not carried over.
		/// </summary>
		public void CopyTo(ref Scienmetic s)
		{
			s.m_value = m_value;
			s.m_exp = m_exp;
			s.m_didCalc = false;
		}

		public bool IsZero()
		{
			// Both parts must be zero: subtracting 5E3 from 5E3 stores mantissa 0 at exponent 3,
			// which is not zero here, whereas opMult writes (0, 0) for a zero product.
			return m_value == 0 && m_exp == 0;
		}

		public bool GreaterThanZero()
		{
			// Only the mantissa's sign is read; the exponent never changes the sign.
			return m_value > 0;
		}

		public bool GreaterThanOrEqlZero()
		{
			return m_value >= 0;
		}

		public bool LessThanZero()
		{
			return m_value < 0;
		}

		public bool GreaterThanOne()
		{
			// Assumes a normalized mantissa: 1E0 is not greater than one, while 1.5E0 and 1E1 are.
			return (m_value > 1 && m_exp >= 0) || (m_value >= 1 && m_exp > 0);
		}

		public bool LessThanOne()
		{
			// A negative exponent alone answers true; otherwise the mantissa is checked only when
			// the exponent is below one, so 5E3 gives false and 0.5E0 true.
			return m_exp < 0 || (m_value < 1 && m_exp < 1);
		}

		public void Invert()
		{
			// 1/mantissa is normalized and its offset added to the negated exponent: 4E2 gives
			// 0.25, moved to 2.5 with offset -1, so the result is 2.5E-3, which is 1/400.
			m_value = 1f / m_value;
			double val = MoveBackto1sPlace(ref m_value);
			Set( m_value, -m_exp + val );
		}

		public void Abs(ref Scienmetic absOut)
		{
			// Set receives a by-value copy of this, so absOut may be the same variable, as Test
			// does with v1.Abs(ref v1).
			absOut.Set(this);
			absOut.m_value = Math.Abs(absOut.m_value);
		}

		public void Truncate()
		{
			// Drops digits below the ones place: 1.2345E2 is scaled by 100 to 123.45, truncated to
			// 123, then divided back to 1.23. The scale stops at 1e17 because doubles that large
			// have no fractional part left. With a negative exponent the scale is below one, so
			// 5E-2 becomes mantissa 0 while the exponent stays -2.
			double val = Math.Pow(10,Math.Min(17, m_exp));
			m_value *= val;
			m_value = Math.Truncate(m_value);
			m_value /= val;
			m_didCalc = false;
		}

		public static void Lerp(Scienmetic s, Scienmetic e, double a, ref Scienmetic outVal)
		{
			// Computes e×a + s×(1-a), so a=0 gives s and a=1 gives e; a is not clamped, so values
			// outside [0,1] extrapolate.
			Scienmetic aVal = new Scienmetic(a);
			Scienmetic bVal = new Scienmetic(1 - a);

			// aVal is both operand and output; the operand is a by-value copy, so the product is
			// formed before aVal is overwritten.
			opMult(e, aVal, ref aVal);
			opMult(s, bVal, ref bVal);

			opAdd(aVal, bVal, ref outVal);

			outVal.m_didCalc = false;
		}

		public static void Max( Scienmetic a, Scienmetic b, ref Scienmetic max )
		{
			// On a tie a is chosen.
			if( a < b )
			{
				max.Set(b);
			}
			else
			{
				max.Set(a);
			}
		}

		public void Set( double val, double exp )
		{
			m_exp = Math.Truncate(exp);
			m_value = val;
			m_didCalc = false;
		}
		public void Set( Scienmetic val )
		{
			m_exp = val.m_exp;
			m_value = val.m_value;
			m_didCalc = false;
		}

		public static Scienmetic operator -(Scienmetic v1)
		{
			// Negates only the mantissa and keeps the exponent, so the magnitude is unchanged.
			return new Scienmetic(-v1.m_value, v1.m_exp);
		}

		public override bool Equals(object obj)
		{
			return obj is Scienmetic && this == (Scienmetic)obj;
		}

		public static bool operator ==(Scienmetic v1, Scienmetic v2)
		{
			if( (object)v1 == null )
				return (object)v2 == null;

			if( (object)v2 == null )
				return false;

			// Compares the stored fields exactly, so one number in two forms, such as 12E3 and
			// 1.2E4, is unequal.
			return v1.m_exp == v2.m_exp && v1.m_value == v2.m_value;
		}

		public static bool operator !=(Scienmetic v1, Scienmetic v2)
		{
			return !(v1 == v2);
		}

		public static bool operator <(Scienmetic v1, Scienmetic v2)
		{
			// Negative exponents and negative values are compared as doubles. ToDecimal fills the
			// cache only in the copies passed in.
			if( v1.m_exp < 0 || v2.m_exp < 0 || v1.m_value < 0 || v2.m_value < 0 )
			{
				return v1.ToDecimal() < v2.ToDecimal();
			}

			// Fast path for non-negative values with non-negative exponents: the exponent decides
			// first, then the mantissa, which orders correctly only for normalized mantissas; 9E2
			// < 1E3 because 2 < 3.
			return v1.m_exp < v2.m_exp || (v1.m_exp == v2.m_exp && v1.m_value < v2.m_value);
		}

		public static bool operator >(Scienmetic v1, Scienmetic v2)
		{
			if( v1.m_exp < 0 || v2.m_exp < 0 || v1.m_value < 0 || v2.m_value < 0 )
			{
				return v1.ToDecimal() > v2.ToDecimal();
			}

			return v1.m_exp > v2.m_exp || (v1.m_exp == v2.m_exp && v1.m_value > v2.m_value);
		}

		public static bool operator >=(Scienmetic v1, Scienmetic v2)
		{
			if( v1.m_exp < 0 || v2.m_exp < 0 || v1.m_value < 0 || v2.m_value < 0 )
			{
				return v1.ToDecimal() >= v2.ToDecimal();
			}

			return v1.m_exp > v2.m_exp || (v1.m_exp == v2.m_exp && v1.m_value >= v2.m_value);
		}

		public static bool operator <=(Scienmetic v1, Scienmetic v2)
		{
			if( v1.m_exp < 0 || v2.m_exp < 0 || v1.m_value < 0 || v2.m_value < 0 )
			{
				return v1.ToDecimal() <= v2.ToDecimal();
			}

			return v1.m_exp < v2.m_exp || (v1.m_exp == v2.m_exp && v1.m_value <= v2.m_value);
		}

		public void opAdd(Scienmetic v2)
		{
			// this is passed by value as the first operand and by ref as the result, which works
			// because the operand copy is taken before the result is written.
			opAdd( this, v2, ref this );
		}

		public void opSub(Scienmetic v2)
		{
			opSub( this, v2, ref this );
		}

		public static void opAdd(Scienmetic v1, Scienmetic v2, ref Scienmetic outVal)
		{
			// A zero second operand copies v1 without normalizing it.
			if( v2.IsZero() )
			{
				outVal.Set( v1.m_value, v1.m_exp );
			}
			else
			{
				double value1 = v1.m_value;
				double value2 = v2.m_value;
				double exp = v1.m_exp;

				// After alignment both mantissas share exp: 1.2578911E7 plus 1.076321E6 becomes
				// 1.2578911 + 0.1076321 at exponent 7.
				AlignExponents( v1, v2, ref value1, ref value2, ref exp );

				value1 += value2;
				// A sum of 10 or more, or below 1 after cancellation, is moved back: 9E5 + 2E5
				// gives 11 at exponent 5, normalized to 1.1E6.
				double back1sExpOffset = MoveBackto1sPlace( ref value1 );

				outVal.Set(value1, exp + back1sExpOffset);
			}
		}

		public static void opSub(Scienmetic val, Scienmetic minusThis, ref Scienmetic outVal, bool alignOnesPlace = true)
		{
			if( minusThis.IsZero() )
			{
				outVal.Set( val.m_value, val.m_exp );
			}
			else
			{
				double value = val.m_value;
				double minusValue = minusThis.m_value;
				double exp = val.m_exp;

				AlignExponents( val, minusThis, ref value, ref minusValue, ref exp );

				value -= minusValue;
				// With alignOnesPlace false the difference stays unnormalized at the aligned
				// exponent. Example: 1.2E4 - 5E6 aligns to 0.012 - 5 at exponent 6, giving
				// -4.988E6.
				double back1sExpOffset = alignOnesPlace ? MoveBackto1sPlace( ref value ) : 0.0f;
				outVal.Set( value, exp + back1sExpOffset);
			}
		}

		public static void opDiv(Scienmetic divideThis, Scienmetic byThis, ref Scienmetic outVal)
		{
			// Mantissas divide and exponents subtract: 1.2E4 / 5E3 gives 0.24, moved to 2.4 with
			// offset -1, so the exponent is 4 - 3 - 1 = 0.
			double val = divideThis.m_value / byThis.m_value;
			double back1sExpOffset = MoveBackto1sPlace(ref val);
			outVal.Set(val, divideThis.m_exp - byThis.m_exp + back1sExpOffset);
		}

		public static void opDiv(Scienmetic divideThis, double byThis, ref Scienmetic outVal)
		{
			// The divisor is a plain double, so only the mantissa is divided and the exponent
			// changes only by the normalizing offset.
			double val = divideThis.m_value / byThis;
			double back1sExpOffset = MoveBackto1sPlace(ref val);
			outVal.Set(val, divideThis.m_exp + back1sExpOffset);
		}

		public static void opMult(Scienmetic multiplyThis, Scienmetic byThis, ref Scienmetic outVal, bool alignOnesPlace = true)
		{
			double val = multiplyThis.m_value * byThis.m_value;
			// A zero product is written as (0, 0) so IsZero holds whatever the input exponents
			// were.
			if( val == 0 )
			{
				outVal.Set( 0, 0 );
			}
			else
			{
				if( double.IsInfinity(val) ) val = 1;
				// 1.2E4 × 5E3 gives 6 at exponent 7; 4E2 × 4E2 gives 16, moved to 1.6 at exponent
				// 5. With alignOnesPlace false the raw product is kept.
				double back1sExpOffset = alignOnesPlace ? MoveBackto1sPlace(ref val) : 0.0f;
				outVal.Set(val, multiplyThis.m_exp + byThis.m_exp + back1sExpOffset);
			}
		}

		public static void opSqrt(Scienmetic v1, ref Scienmetic outVal)
		{
			double extraExp = v1.m_exp % 2;	// odd powers are not allowed, extra exp needs to be pulled out
			v1.m_exp -= extraExp;	// cut back to even exponent
			v1.m_value *= Math.Pow(10, extraExp); // now boost value by that amount to keep the same resulting exponent (sqrt/2)

			// do the sqrt
			outVal.m_value = Math.Sqrt( Math.Max(0, v1.m_value) );
			// The exponent is even here, so halving it is exact. C# % keeps the dividend's sign,
			// so exponent -3 becomes -2 with the mantissa scaled by 0.1. Example: 1.2E3 becomes
			// 12E2, giving 3.464 at exponent 1, about 34.64. A negative mantissa is clamped to 0
			// first.
			outVal.m_exp = Math.Truncate( v1.m_exp / 2.0f );	// sqrt/2
			outVal.m_exp += MoveBackto1sPlace( ref outVal.m_value );

			outVal.m_didCalc = false;
		}

		public static void opPow(Scienmetic v1, double pow, ref Scienmetic outVal)
		{
			// Example (4, 2) squared: 16 becomes 1.6 with offset 1, and the exponent becomes 1 + 2
			// × 2 = 5, giving 160000.
			// A fractional exponent, as in 1000^0.5 = 10^1.5, moves its fraction into the mantissa.
			double exp = v1.m_exp * (float)pow;
			// pow is rounded to float before it scales the exponent, while the mantissa power uses
			// the full double.
			outVal.m_value = Math.Pow(v1.m_value, pow) * Math.Pow(10, exp - Math.Truncate(exp));
			double back1sExpOffset = MoveBackto1sPlace(ref outVal.m_value);

			outVal.m_exp = back1sExpOffset + Math.Truncate(exp);
			outVal.m_didCalc = false;
		}

		public static void opPow(Scienmetic v1, Scienmetic pow, ref Scienmetic outVal)
		{
			// Works through logarithms: outVal first holds log10(v1), then pow times that, which
			// is log10 of the result. v1's mantissa must be positive, since a negative one makes
			// opLog throw.
			opLog(v1, ref outVal);
			opMult(pow, outVal, ref outVal);

			// The whole part of the logarithm becomes the exponent and 10 raised to the remaining
			// fraction the mantissa. For 12^13: log10 12 ≈ 1.0792, times 13 ≈ 14.0294, so the
			// exponent is 14 and the mantissa 10^0.0294 ≈ 1.07. A negative logarithm such as -2.3
			// gives exponent -2 and mantissa 10^-0.3 ≈ 0.5, below one.
			double expTrunc = Math.Truncate(outVal.m_value * Math.Pow(10, Math.Min(17, outVal.m_exp)));
			double val = outVal.m_value * Math.Pow(10, Math.Min(300, outVal.m_exp));
			val -= expTrunc;

			outVal.m_value = Math.Pow(10, val);
			outVal.m_exp = expTrunc;
			outVal.m_didCalc = false;
		}

		public static void opLog(Scienmetic v1, ref Scienmetic outVal)
		{
			// log10 of mantissa × 10^exp is log10(mantissa) + exp; for 1.2E4 that is about 0.079 +
			// 4. The sum goes through FromDecimal, which throws for a negative mantissa because
			// Log10 then returns NaN.
			outVal.FromDecimal( Math.Log10( v1.m_value ) + v1.m_exp );
		}

		public static double opLog(Scienmetic v1)
		{
			return Math.Log10( v1.m_value  ) + v1.m_exp;
		}

		public static double opLogN( Scienmetic v1 )
		{
			// Multiplying by ln 10 turns the base-10 logarithm into the natural one.
			return ( Math.Log10( v1.m_value  ) + v1.m_exp) * 2.302585092994046;
		}

		static double MoveBackto1sPlace( ref double v )
		{
			// Returns the power of ten removed from v, for the caller to add to its exponent; v
			// keeps its sign because it is only scaled by positive powers of ten. Values in
			// [1,10), zero and NaN are left as they are with offset 0.
			double back1sExpOffset = 0.0f;
			double vval = Math.Abs(v);

			if( vval >= 10 )
			{
				// In this branch vval is at least 10, so the vval > 1 tests always hold; the three
				// ranges divide directly without Log10, and larger values take the Log10 path:
				// 12345 gives offset 4 and 1.2345.
				if( vval > 1 && vval < 100 )
				{
					back1sExpOffset =  1;
					v = v / 10;
				}
				else if( vval > 1 && vval < 1000 )
				{
					back1sExpOffset =  2;
					v = v / 100;
				}
				else if( vval > 1 && vval < 10000 )
				{
					back1sExpOffset =  3;
					v = v / 1000;
				}
				else
				{
					back1sExpOffset = Math.Truncate( Math.Log10( vval ) );
					v = v / Math.Pow(10, back1sExpOffset);
				}
			}
			// if the value is a decimal (.001) then move it to a 1.x value so the exponent becomes 0 or - if needed
			else if( vval < 1 )
			{
				double logTmp = Math.Log10( vval );
				logTmp = Math.Truncate( logTmp );

				// For 0.05, Log10 is about -1.3, truncated to -1, so the offset is -2 and v
				// becomes 5. A zero v gives offset 0 and stays 0; its Log10 of negative infinity
				// is discarded.
				back1sExpOffset = vval == 0 ? 0 : logTmp - 1.0f;
				v = v * Math.Pow(10, -back1sExpOffset);
			}

			return back1sExpOffset;
		}

		static void AlignExponents( Scienmetic v1, Scienmetic v2, ref double v1Value, ref double v2Value, ref double exp )
		{
			// Both refs and exp are reset from the inputs, so whatever the caller put there is
			// ignored.
			v1Value = v1.m_value;
			v2Value = v2.m_value;
			exp = v1.m_exp;

			// Gap in powers of ten. Only the operand with the smaller exponent is scaled; equal
			// exponents skip both branches and exp stays v1's.
			int expDiff = (int)Math.Abs(v1.m_exp - v2.m_exp);

			if( v2.m_exp < v1.m_exp ) // v1 is exponentially much bigger than v2
			{
				if( expDiff < 300 ) // can't do (1e300 / 1e-300)
				{
					double exponent = Math.Pow(10, expDiff);
					v2Value = v2.m_value / exponent; // cut down V2 to make both exponents the same
				}
				else
				{
					// A gap of 300 or more drops the smaller operand entirely: 1.123E-500 +
					// 3.14E400 gives 3.14E400.
					v2Value = 0;
				}

				exp = v1.m_exp; // we're adding so the exponents can't go any bigger than the current biggest value
			}
			else if( v2.m_exp > v1.m_exp) // v1 is exponentially much smaller than v2;
			{
				if( expDiff < 300 ) // can't do (1e300 / 1e-300)
				{
					double exponent = Math.Pow(10, expDiff);
					v1Value = v1.m_value / exponent;// cut down V1 to make both exponents the same
				}
				else
				{
					v1Value = 0;
				}

				exp = v2.m_exp; // we're adding so the exponents can't go any bigger than the current biggest value
			}
		}

        public static bool Test(ref string results)
        {
            // Each check computes an expected double, runs one operation and appends a message to
            // results on failure, mostly with an absolute tolerance of 1. results becomes Success!
            // only if nothing failed before the timing loop, whose line is appended either way,
            // and the method returns true in every case.
            Scienmetic v1 = new Scienmetic(1, 0);
            Scienmetic v2 = new Scienmetic(1, 0);
            Scienmetic res = new Scienmetic();

            double test = 2;
            opAdd( v1, v2, ref res );
            int index = 1;
            string commandUsed = "Scienmetic.opAdd(1, 1, res)";
            if( test != res.ToDecimal() )
            {
                results += string.Format("test {0} result: {2}, failed: {1}\n", index, commandUsed, res.ToString());
            }

			test = 12578911 + 1076321;
			v1.FromDecimal(12578911);
			v2.FromDecimal(1076321);
			opAdd( v1, v2, ref res );
			index++;
			commandUsed = "Scienmetic.opAdd(12578911, 1076321, res)";
			double resDouble = res.ToDecimal();
			double diff = Math.Abs(test - resDouble);
			if(diff > 1)
			{
				results += string.Format("test {0} result: {2}, failed: {1}\n", index, commandUsed, res.ToString());
			}

            test = 900000 + 200000;
            v1.FromDecimal(900000);
            v2.FromDecimal(200000);
            opAdd( v1, v2, ref res );
            index++;
            commandUsed = "Scienmetic.opAdd(900000, 200000, res)";
            resDouble = res.ToDecimal();
            diff = Math.Abs(test - resDouble);

            if( diff > 1 )
            {
                results += string.Format("test {0} result: {2}, failed: {1}\n", index, commandUsed, res.ToString());
            }

            test = 12000 - 5000;
            v1.FromDecimal(12000);
            v2.FromDecimal(5000);
            opAdd( v1, -v2, ref res );
            index++;
            commandUsed = "Scienmetic.opAdd(12000, -5000, res)";
            diff = Math.Abs( test - res.ToDecimal() );
            if( diff > 1)
            {
                results += string.Format("test {0} result: {2}, failed: {1}\n", index, commandUsed, res.ToString());
            }

            // A gap of 100 powers of ten is below the 300 cutoff, so 3.14E400 shrinks to 3.14E-100
            // and the sum stays 1.123E500. The float literals widen to doubles slightly off 1.123,
            // which the tolerance of 1 absorbs.
            v1.Set( 1.123f, 500 );
            v2.Set( 3.14f, 400 );
            opAdd( v1, v2, ref res );
            index++;
            commandUsed = "Scienmetic.opAdd(a.Set(1.123f, 500f), b.Set(3.14f, 400f), res)";

            if( Math.Abs( 1.123f - res.m_value ) > 1 || Math.Abs( 500 - res.m_exp ) > 1 )
            {
                results += string.Format("test {0} result: {2}, failed: {1}\n", index, commandUsed, res.ToString());
            }

            v1.Set( 1.123f, -500 );
            v2.Set( 3.14f, 400 );
            opAdd( v1, v2, ref res );
            index++;
            commandUsed = "Scienmetic.opAdd(a.Set(1.123f, -500f), b.Set(3.14f, 1000f), res)";

            if( Math.Abs( 3.14f - res.m_value ) > 0.001f || 400 != res.m_exp )
            {
                results += string.Format("test {0} result: {2}, failed: {1}\n", index, commandUsed, res.ToString());
            }

            test = 12000 + (-5000);
            v1.FromDecimal(12000);
            v2.FromDecimal(-5000);
            opAdd( v1, v2, ref res );
            index++;
            commandUsed = "Scienmetic.opAdd(12000, -5000, res)";

            if( Math.Abs(test - res.ToDecimal()) > 1 )
            {
                results += string.Format("test {0} result: {2}, failed: {1}\n", index, commandUsed, res.ToString());
            }

            test = 12000 - 5000000;
            v1.FromDecimal(12000);
            v2.FromDecimal(5000000);
            opSub( v1, v2, ref res );
            index++;
            commandUsed = "Scienmetic.opSub(12000, 5000, res)";
            if( Math.Abs(test - res.ToDecimal()) > 1 )
            {
                results += string.Format("test {0} result: {2}, failed: {1}\n", index, commandUsed, res.ToString());
            }

            test = 1e30 - 9.378299e29;
            v1.FromDecimal(1e30);
            v2.FromDecimal(9.378299e29);
            opSub( v1, v2, ref res );
            index++;
            commandUsed = "Scienmetic.opSub(1e30, 9.378299e29, res)";
			double resD = res.ToDecimal();
			diff = Math.Abs(test - resD);

			// Relative error, since the expected difference is about 6.2e28 and a fixed tolerance
			// would mean little at that size.
			if( diff / test > 0.0000001 )
            {
                results += string.Format("test {0} result: {2}, diff {3}, should be {4}, failed: {1}\n", index, commandUsed, res.ToDecimal(), diff/test,test );
            }

			test = 2.701 - 2.7;
            v1.FromDecimal(2.701);
            v2.FromDecimal(2.7);
            opSub( v1, v2, ref res );
            index++;
			commandUsed = "Scienmetic.opSub(2.701, 2.7, res)";
			resD = res.ToDecimal();
			diff = Math.Abs(test - resD);

            if( diff > 0.000000001 )
            {
                results += string.Format("test {0} result: {2}, diff {3}, should be {4}, failed: {1}\n", index, commandUsed, res.ToDecimal(),diff, test);
            }

            test = 12000 / 5000;
            v1.FromDecimal(12000);
            v2.FromDecimal(5000);
            opDiv(v1, v2, ref res);
            index++;
            commandUsed = "Scienmetic.opDiv(12000, 5000, res)";
            if( Math.Abs( test - res.ToDecimal() ) > 1 )
            {
                results += string.Format("test {0} result: {2}, failed: {1}\n", index, commandUsed, res.ToString());
            }

            test = 12000 * 5000;
            v1.FromDecimal(12000);
            v2.FromDecimal(5000);
            opMult(v1, v2, ref res);
            index++;
            commandUsed = "Scienmetic.opMult(12000, 5000, res)";
            if( Math.Abs( test - res.ToDecimal() ) > 1 )
            {
                results += string.Format("test {0} result: {2}, failed: {1}\n", index, commandUsed, res.ToString());
            }

            test = Math.Sqrt(12000);
            v1.FromDecimal(12000);
            opSqrt(v1, ref res);
            index++;
            commandUsed = "Scienmetic.opSqrt(12000, res)";
            if( Math.Abs( test - res.ToDecimal() ) > 1 )
            {
                results += string.Format("test {0} result: {2}, failed: {1}\n", index, commandUsed, res.ToString());
            }

            test = Math.Pow(400, 2);
            v1.FromDecimal(400);
            opPow(v1, 2, ref res);
            index++;
            commandUsed = "Scienmetic.opPow(400, res)";
            if( Math.Abs( test - res.ToDecimal() ) > 1 )
            {
                results += string.Format("test {0} result: {2}, failed: {1}\n", index, commandUsed, res.ToString());
            }

            test = Math.Pow(120, 130.5f);
            v1.FromDecimal(120);
            v2.FromDecimal(130.5);
            opPow(v1, v2, ref res);
            index++;
            commandUsed = "Scienmetic.opPow(120, 130.5)";
            // A ratio check, because 120^130.5 is near 1e271 and far too large for an absolute
            // tolerance.
            if( Math.Abs( test / res.ToDecimal() ) > 1.0000001 )
            {
                results += string.Format("test {0} result: {2}, should be {3}, failed: {1}\n", index, commandUsed, res.ToString(), test);
            }

            test = Math.Pow(12, 13);
            v1.FromDecimal(12);
            v2.FromDecimal(13);
            opPow(v1, v2, ref res);
            index++;
            commandUsed = "Scienmetic.opPow(12, 13)";
            if( Math.Abs( test / res.ToDecimal() ) > 1.00000001 )
            {
                results += string.Format("test {0} result: {2}, should be {3}, failed: {1}\n", index, commandUsed, res.ToString(), test);
            }

            // An exponent of 1e300 is far beyond any double, yet opLog returns log10(1) + 1e300 =
            // 1e300.
            v1.Set(1, 1e300);
            test = opLog(v1);
            index++;
            commandUsed = "Scienmetic.opLog(1^500)";
            if( test / 1e300 > 1.00000001 )
            {
                results += string.Format("test {0} result: {2}, failed: {1}\n", index, commandUsed, test);
            }

            test = -Math.Pow(10, 13);
            v1.FromDecimal(test);
            v1.Abs( ref v1 );
            test = Math.Abs(test);
            index++;
            commandUsed = "Scienmetic.Abs(Math.Pow(10, 13))";
            if( Math.Abs( test - v1.ToDecimal() ) > 1 )
            {
                results += string.Format("test {0} result: {2}, failed: {1}\n", index, commandUsed, test);
            }

            test = 1f / Math.Pow(10, 6);
            v1.FromDecimal(Math.Pow(10, 6));
            v1.Invert();
            index++;
            commandUsed = "Scienmetic.Invert()";
            if( Math.Abs( test - v1.ToDecimal() ) > 1 )
            {
                results += string.Format("test {0} result: {2}, failed: {1}\n", index, commandUsed, test);
            }

            // Set stores mantissa 2 as given, so ToString should match the double's own text for
            // 2E-20.
            var s = (2E-20).ToString();
			v1.Set( 2, -20 );
            commandUsed = "Scienmetic.ToString()";
            if( s != v1.ToString() )
            {
                results += string.Format("test {0} result: {2}, failed: {1}\n", index, commandUsed, v1.ToString());
            }

			test = (2E-20);
			v1.FromString("2.0E-20");
			commandUsed = "Scienmetic.FromString()";
            if( Math.Abs( test - v1.ToDecimal() ) > 1 )
            {
            	results += string.Format("test {0} result: {2}, failed: {1}\n", index, commandUsed, v1);
			}

            if( string.IsNullOrEmpty(results) )
                results = "Success!";

            GameUtils.Log.Info("Speed Test");
            // Each call spans at most 1000 counts, from max(0, i - 1000) to i; for i = 0
            // CostIntegral raises the end to 1.
            Scienmetic s0 = new Scienmetic(11.76470588235294);
            Stopwatch watch = Stopwatch.StartNew();
            for( int i = 0; i < 1000000; i ++ )
            {
                int countStart = Math.Max(0, (i - 1000));
                CostIntegral(s0, 0.085, countStart, i);
            }
            watch.Stop();
            results += "1 mil integral calculations in " + watch.Elapsed.TotalSeconds + " seconds\n";

			return true;
        }

		/// <summary>
		/// Scratch values shared by every CostIntegral call and overwritten each time, so calls
		/// must not run at the same time; the caller receives a copy of the result.
		/// </summary>
		private static Scienmetic c_tempCountEnd = new Scienmetic();
		private static Scienmetic c_tempCountStart = new Scienmetic();
		private static Scienmetic c_scratch_ci = new Scienmetic();
		private static Scienmetic c_eToCostGrowthEnd = new Scienmetic();
		private static Scienmetic c_eToCostGrowthStart = new Scienmetic();
		private static Scienmetic c_growthRateCoefByCountEnd = new Scienmetic();
		private static Scienmetic c_growthRateCoefByCountStart = new Scienmetic();

		/// <summary>
		/// Returns costOverGrowthRate × (SciConst.E^(growthRate × countEnd) −
		/// SciConst.E^(growthRate × countStart)). countStart is clamped to 0 or more and countEnd
		/// to at least countStart + 1, so 5 to 3 becomes 5 to 6.
		/// </summary>
		private static Scienmetic CostIntegral( Scienmetic costOverGrowthRate, double growthRate, double countStart, double countEnd )
		{
			countStart = Math.Max( countStart, 0 );
			countEnd = Math.Max( countEnd, countStart + 1 );
			c_tempCountEnd.FromDecimal(countEnd);
			c_tempCountStart.FromDecimal( countStart );

			double jobCountEnd = growthRate * countEnd;
			double jobCountStart = growthRate * countStart;

			// due to scienmetic containing double (52 bits) instead of a scienmetic containing floats (24 bits)
			// you can raise e a bit more before it overflow/underflows
			if(jobCountEnd > 500 || jobCountStart > 500)
			{
				// Past 500 the power goes through the Scienmetic overload of opPow, which works in
				// logarithms; at a growthRate of 0.085 that begins above about 5882 counts.
				c_growthRateCoefByCountEnd.FromDecimal( jobCountEnd );
				c_growthRateCoefByCountStart.FromDecimal( jobCountStart );

				opPow(SciConst.E, c_growthRateCoefByCountEnd, ref c_eToCostGrowthEnd);
				opPow(SciConst.E, c_growthRateCoefByCountStart, ref c_eToCostGrowthStart);
			}
			else
			{
				opPow(SciConst.E, jobCountEnd, ref c_eToCostGrowthEnd);
				opPow(SciConst.E, jobCountStart, ref c_eToCostGrowthStart);
			}

			if(!c_eToCostGrowthStart.IsZero())
			{
				opLog( c_eToCostGrowthStart, ref c_tempCountStart );
			}

			if(!c_tempCountEnd.IsZero())
			{
				opDiv( c_eToCostGrowthStart, c_tempCountEnd, ref c_tempCountEnd );
			}

			// opSub and opMult both allow their output to be an input, so c_scratch_ci holds the
			// difference and then the product.
			opSub(c_eToCostGrowthEnd, c_eToCostGrowthStart, ref c_scratch_ci );
			opMult(costOverGrowthRate, c_scratch_ci, ref c_scratch_ci);

			return c_scratch_ci;
		}
	}
}
