/*
 * Merges several operation results into one that succeeds only when all succeed, joining their
 * messages.
 */
namespace LanroLia.Common.DTO.Extensions {
    public static class OperationResultExtension {
        #region Методы
        /// <summary>
        /// Folds from left to right, so resultValue, r1 and r2 become ((resultValue + r1) + r2).
        /// With no extra results, resultValue is returned unchanged.
        /// </summary>
        public static DtoOperationResult CombineResults(this DtoOperationResult resultValue, params DtoOperationResult[] resultsForAttach)
        {
            if (resultsForAttach.Length == 0)
            {
                return resultValue;
            }

            var result = resultValue;
            for (int i = 0; i < resultsForAttach.Length; i++)
            {
                result = result.CombineResults(resultsForAttach[i]);
            }

            return result;
        }
        
        /// <summary>
        /// A null on either side returns the other result unchanged, so null entries drop out of a
        /// fold. A null first result also works here because this is a static extension call.
        /// </summary>
        public static DtoOperationResult CombineResults(this DtoOperationResult firstResult, DtoOperationResult secondResult)
        {
            if (firstResult == null)
            {
                return secondResult;
            }

            if (secondResult == null)
            {
                return firstResult;
            }

            bool success = firstResult.Successfully && secondResult.Successfully;
            string message = CombineMessages(firstResult.Message, secondResult.Message);
            string detailedMessage = CombineMessages(firstResult.DetailedMessage, secondResult.DetailedMessage);

            return new DtoOperationResult(success, message, detailedMessage);
        }

        /// <summary>
        /// Applies to both Message and DetailedMessage. Empty or equal texts collapse to one, and
        /// "Success" gives way to the other text, so "Success" with "Disk full" returns "Disk
        /// full". Two different texts are joined with a space: "A" and "B" give "A B".
        /// </summary>
        private static string CombineMessages(string mainMessage, string secondMessage)
        {
            if (string.IsNullOrEmpty(mainMessage))
            {
                return secondMessage;
            }

            if (string.IsNullOrEmpty(secondMessage))
            {
                return mainMessage;
            }

            if (mainMessage.Equals(secondMessage))
            {
                return mainMessage;
            }

            if (mainMessage.Equals("Success"))
            {
                return secondMessage;
            }

            if (secondMessage.Equals("Success"))
            {
                return mainMessage;
            }

            return $"{mainMessage} {secondMessage}";
        }

        #endregion
    }
}
