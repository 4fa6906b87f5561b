/*
 * Immutable polynomial with its coefficients in ascending power order, supporting evaluation,
 * addition and a cached derivative.
 */
using System;

namespace Topology {
	public class Polynomial {
		private readonly int order;
		private readonly double[] coefficients;

		private Polynomial derivative = null;

		public Polynomial(params double[] coefficients) {
			if (coefficients == null) throw new ArgumentNullException();
			// Trailing zero coefficients are dropped, so (1, 2, 0) becomes (1, 2) with order 1.
			// All zeros give an empty array and order -1.
			this.coefficients = trim(coefficients);
			this.order = this.coefficients.Length - 1;
        }

        /// <summary>
        /// Has no coefficients, so it evaluates to 0. Derivatives of constants return it.
        /// </summary>
        public static Polynomial Identity = new Polynomial();


		public Polynomial Derivative {
			get {
				if (derivative == null) derivative = Differentiate();
				return derivative;
            }
        }

        public double Evaluate(double x) {
			if (coefficients.Length == 0) return 0;
			// Horner's rule: for (1, 2, 3) at x = 2, 3 becomes 3*2+2 = 8, then 8*2+1 = 17.
			double result = coefficients[order];
			for (int i = order - 1; i >= 0; --i) {
				result = result * x + coefficients[i];
            }
			return result;
        }

		public static Polynomial operator +(Polynomial p0, Polynomial p1) {
			int order = Math.Max(p0.order, p1.order);
			double[] result = new double[order + 1];
			for (int i = 0; i <= order; i += 1) {
				result[i] = p0[i] + p1[i];
            }
			return new Polynomial(result);
        }

		private double this[int i] {
			get {
				if (i < coefficients.Length) return coefficients[i];
				else return 0;
            }
        }

		private static double[] trim(double[] coefficients) {
			int n = coefficients.Length;
			while (n > 0 && coefficients[n-1] == 0) n -= 1;
			var result = new double[n];
			for (int i = 0; i < n; i += 1) {
				result[i] = coefficients[i];
            }
			return result;
        }

		private Polynomial Differentiate() {
			// For example, (1, 2, 3) differentiates to (2, 6).
			if (order <= 0) return Identity;
			var result = new double[order];
			for (int i = 1; i <= order; ++i) {
				result[i-1] = i * coefficients[i];
            }
			return new Polynomial(result);
        }
    }
}
