/*
 * Represents a duration as a count of seconds, with parsing from colon-separated text, arithmetic,
 * comparison and formatting as hours:minutes:seconds. Binary + and - always return a new instance,
 * while ++ and -- change the operand itself. Equality, hashing and ordering all depend only on the
 * seconds count.
 */
using System;
using System.Text;

namespace AppMonitor {
    public class MyTime : IComparable, IComparable<MyTime>, IEquatable<MyTime> {
        /// <summary>
        /// Whole seconds. Subtraction can make it negative.
        /// </summary>
        private Int64 time;

        public MyTime() {
            time = 0;
        }

        public MyTime(Int64 Seconds) {
            time = Seconds;
        }

        public static MyTime Parse(String src) {
            MyTime retval = new MyTime();
            // Parts are read right to left as seconds, minutes and hours, so "1:02:03" gives 3 +
            // 60*2 + 3600*1 = 3723. No part is range-checked, so "0:90" yields 90.
            String[] parts = src.Split(':');
            switch (parts.Length) {
            case 1:
                retval.time = Int64.Parse(parts[0]);
                break;
            case 2:
                retval.time = Int64.Parse(parts[1]);
                retval.time += 60 * Int64.Parse(parts[0]);
                break;
            case 3:
                retval.time = Int64.Parse(parts[2]);
                retval.time += 60 * Int64.Parse(parts[1]);
                retval.time += 3600 * Int64.Parse(parts[0]);
                break;
            // Four or more colon-separated parts are rejected here. Non-numeric or empty parts
            // already fail inside Int64.Parse.
            default:
                throw new FormatException();
            }
            return retval;
        }

        /// <summary>
        /// Suma dos tiempos
        /// </summary>
        public static MyTime operator +(MyTime t1, MyTime t2) {
            MyTime retval = new MyTime();
            retval.time = t1.time + t2.time;
            return retval;
        }

        /// <summary>
        /// Suma segundos a un tiempo
        /// </summary>
        public static MyTime operator +(MyTime t1, Int64 i) {
            MyTime retval = new MyTime();
            retval.time = t1.time + i;
            return retval;
        }

        /// <summary>
        /// Resta dos tiempos
        /// </summary>
        public static MyTime operator -(MyTime t1, MyTime t2) {
            MyTime retval = new MyTime();
            retval.time = t1.time - t2.time;
            return retval;
        }

        /// <summary>
        /// Resta segundos a un tiempo
        /// </summary>
        public static MyTime operator -(MyTime t1, Int64 i) {
            MyTime retval = new MyTime();
            retval.time = t1.time - i;
            return retval;
        }

        /// <summary>
        /// Decrementa en un segundo
        /// </summary>
        public static MyTime operator --(MyTime t1) {
            // This mutates the operand and returns the same instance, so every reference to it
            // sees the new value.
            t1.time--;
            return t1;
        }

        /// <summary>
        /// Incrementa en un segundo
        /// </summary>
        public static MyTime operator ++(MyTime t1) {
            t1.time++;
            return t1;
        }

        /// <summary>
        /// Condicional mayor
        /// </summary>
        public static bool operator >(MyTime t1, MyTime t2) {
            return (t1.time > t2.time);
        }

        /// <summary>
        /// Condicional menor
        /// </summary>
        public static bool operator <(MyTime t1, MyTime t2) {
            return (t1.time < t2.time);
        }

        /// <summary>
        /// Condicional igual
        /// </summary>
        public static bool operator ==(MyTime t1, MyTime t2) {
            // Object.Equals treats two nulls as equal and a single null as unequal before calling
            // the overridden Equals.
            return Object.Equals(t1, t2);
        }

        /// <summary>
        /// Condicional diferente
        /// </summary>
        public static bool operator !=(MyTime t1, MyTime t2) {
            return (!(t1 == t2));
        }


        #region IEquatable<MyTime> Members

        public bool Equals(MyTime other) {
            // The cast to object makes the null test a reference check instead of re-entering the
            // overloaded ==.
            return (object)other != null && this.time == other.time;
        }

        #endregion

        public override bool Equals(object obj) {
            return Equals(obj as MyTime);
        }

        public override int GetHashCode() {
            // This hashes the same seconds count that Equals compares, so equal values share a
            // hash code.
            return time.GetHashCode();
        }
        #region IComparable<MyTime> Members

        public int CompareTo(MyTime other) {
            return time.CompareTo(other.time);
        }

        #endregion

        #region IComparable Members

        public int CompareTo(object obj) {
            // A non-MyTime argument makes this cast throw InvalidCastException.
            return this.CompareTo((MyTime)obj);
        }

        #endregion

        public override string ToString() {
            StringBuilder sb = new StringBuilder();
            int hours, total_mins, mins, secs;
            // For example, 3723 gives 1 hour with 123 seconds left, which is 2 minutes and 3
            // seconds, printed as "01:02:03". D2 only pads, so 360000 prints as "100:00:00".
            hours = (int)(time / 3600);
            total_mins = (int)(time % 3600);
            mins = total_mins / 60;
            secs = total_mins % 60;
            sb.Append(hours.ToString("D2"));
            sb.Append(':');
            sb.Append(mins.ToString("D2"));
            sb.Append(':');
            sb.Append(secs.ToString("D2"));
            return sb.ToString();
        }
    }
}
