/*
 * Decides whether a web request may go on despite a certificate problem: no problem passes, a name
 * mismatch passes only for one wildcard subject, and every other problem is rejected.
 */
using System;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Melratro.Dordanor.Tm
{
	class CertificatePolicy : ICertificatePolicy
	{
		const int CERT_CN_NO_MATCH = -2146762481; // CN that we are connecting to does not match common name in CN

		public bool CheckValidationResult(ServicePoint srvPoint, X509Certificate certificate, WebRequest request, int certificateProblem)
		{
			// Zero means validation reported no problem.
			if(certificateProblem == 0)
				return true;
				
			switch (certificateProblem)
			{
				case CERT_CN_NO_MATCH:
					if (IsCarrierWildcardSubject(certificate.Subject))
						return true;
					else
						return false;

				default:
					return false;
					
			}
		}

		private static bool IsCarrierWildcardSubject(string subject)
		{
			const string carrierCn = "CN=*.carrier-net.example";
			if (subject == null)
				return false;
			// Accepts only an exact subject, or that CN as the first component followed by a
			// comma; a CN with extra characters fails.
			return subject.Equals(carrierCn, StringComparison.Ordinal)
				|| subject.StartsWith(carrierCn + ",", StringComparison.Ordinal);
		}
	}
}
