/*
 * Payload recording a stock code together with its open time.
 */
using System;

namespace GALMEZA.Service.MidelModel.MonitSon
{
	public class QuantOpenMonit
	{
        public string stockCode { get; set; }

		public DateTime openTime { get; set; }
    }
}
