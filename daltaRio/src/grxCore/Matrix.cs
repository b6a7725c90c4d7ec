using System.Runtime.InteropServices;
namespace grxCore {
	/// <summary>
	/// We don't have a managed type for native matrix.
	/// </summary>
	[StructLayout(LayoutKind.Sequential, Size = 16*sizeof(float))]
	unsafe public struct Matrix 
	{

		/// <summary>
		/// first element of the storage for matrix data.
		/// </summary>
		private float data;

		#region RHS section

		/// <summary>
		/// Assignment opeator. Copies all data from RHS.
		/// </summary>
		/// <param name="lhs">Matrix instance to which the data is copied</param>
		/// <param name="rhs">Matrix instance from which the data is copied</param>
		unsafe public static void Assign(Matrix* lhs, Matrix* rhs) {

			// The copy is done natively; both pointers must refer to full 16-float blocks as the
			// layout attribute sets.
			Module1.vq(lhs, rhs);
		}

        /// <summary>
		/// Destructs whatever we constructed before. Can only be called on pointer "this".
		/// </summary>
		unsafe public static void Delete(Matrix* notUsed) {
			// Only native cleanup runs here; the managed storage behind the pointer is not freed.
			Module1.vr(notUsed);
		}

		#endregion
	}
} 
