/*
 * Builds a math or shape question and places its right answer on one of three buttons at random,
 * then reports the first button pressed. OnViewLoaded reads the challenge type, the leaving flag
 * and the closing callback from the view parameters, fills the texts and hooks the four buttons.
 * Finish records the result once and triggers a flow action. OnViewClosed unhooks the buttons,
 * then hands the stored result to the callback. m_Answers and m_CorrectAnswer are shared by the
 * question builders, SetAnswers and Answer.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TelraTia.AgeGates
{
    /// <summary>
    /// The age gate popup: asks a question with three answers. The right answer closes it with the
    /// SUCCESS action, a wrong one (FAILED) and the close button (CANCELLED) with CLOSE; the result goes to the view
    /// beneath (AgeGateView.RESULT_KEY) and, once the gate has closed, to the opener's callback.
    /// </summary>
    public class AgeGate : View
    {
        #region Public Enums
        public enum eChallengeType
        {
            MATH,
            SHAPE
        }
        #endregion

        #region Constants
        /// <summary>
        /// View parameter: true when passing the gate leaves the game (a store page, settings).
        /// </summary>
        public const string LEAVING_KEY = "LEAVING";

        private const string TITLE_KEY = "AGE_GATE_TITLE";
        private const string LEAVING_TITLE_KEY = "AGE_GATE_LEAVING_TITLE";
        private const string MATH_QUESTION_KEY = "AGE_GATE_MATH_QUESTION";
        private const string SHAPE_QUESTION_KEY = "AGE_GATE_SHAPE_QUESTION";
        private const int MIN_FACTOR = 3;
        private const int MAX_FACTOR = 10;

        /// <summary>
        /// There are four shapes, so a shape challenge with three picks always leaves one out.
        /// </summary>
        private static readonly string[] SHAPE_KEYS = { "SHAPE_CIRCLE", "SHAPE_SQUARE", "SHAPE_TRIANGLE", "SHAPE_STAR" };
        #endregion

        #region Inspector Variables
        [SerializeField] private TextMesh m_TitleText;
        [SerializeField] private TextMesh m_QuestionText;
        [SerializeField] private UIButton m_AnswerButtonA;
        [SerializeField] private TextMesh m_AnswerTextA;
        [SerializeField] private UIButton m_AnswerButtonB;
        [SerializeField] private TextMesh m_AnswerTextB;
        [SerializeField] private UIButton m_AnswerButtonC;
        [SerializeField] private TextMesh m_AnswerTextC;
        [SerializeField] private UIButton m_CloseButton;
        #endregion

        #region Member Variables
        /// <summary>
        /// Holds the button texts by index: 0 for A, 1 for B, 2 for C. m_CorrectAnswer indexes into
        /// this array.
        /// </summary>
        private readonly string[] m_Answers = new string[3];
        private int m_CorrectAnswer;
        /// <summary>
        /// Stays CANCELLED if the gate closes before any button reaches Finish, and that is the
        /// value the callback then receives.
        /// </summary>
        private AgeGateView.eAgeGateResult m_Result = AgeGateView.eAgeGateResult.CANCELLED;
        private bool m_HasAnswered;
        private Action<AgeGateView.eAgeGateResult> m_OnClosed;
        #endregion

        #region Public Functions
        public override void OnViewLoaded(Dictionary<string, object> parameters)
        {
            object value;
            // Falls back to MATH when the parameter is missing or is not an eChallengeType.
            eChallengeType challengeType = parameters.TryGetValue(AgeGateView.PARAMETER_KEY, out value) && value is eChallengeType ? (eChallengeType)value : eChallengeType.MATH;
            // Counts as leaving only when the value is a bool set to true; any other value shows
            // the plain title.
            bool isLeaving = parameters.TryGetValue(LEAVING_KEY, out value) && value is bool && (bool)value;
            // The as cast leaves m_OnClosed null when the value is not an Action of the result
            // type, and then no callback is made.
            m_OnClosed = parameters.TryGetValue(AgeGateView.VIEW_CLOSED_ACTION, out value) ? value as Action<AgeGateView.eAgeGateResult> : null;

            m_TitleText.text = Localize(isLeaving ? LEAVING_TITLE_KEY : TITLE_KEY);
            // The builders fill m_Answers, which is copied to the three labels below, so the
            // question has to be built first.
            m_QuestionText.text = challengeType == eChallengeType.SHAPE ? CreateShapeChallenge() : CreateMathChallenge();
            m_AnswerTextA.text = m_Answers[0];
            m_AnswerTextB.text = m_Answers[1];
            m_AnswerTextC.text = m_Answers[2];

            // Each handler added here is removed in OnViewClosed, so loading the view again does
            // not double them.
            m_AnswerButtonA.ButtonFiredResponse += OnAnswerAFired;
            m_AnswerButtonB.ButtonFiredResponse += OnAnswerBFired;
            m_AnswerButtonC.ButtonFiredResponse += OnAnswerCFired;
            m_CloseButton.ButtonFiredResponse += OnCloseButtonFired;

            base.OnViewLoaded(parameters);
        }

        protected override void OnViewClosed()
        {
            m_AnswerButtonA.ButtonFiredResponse -= OnAnswerAFired;
            m_AnswerButtonB.ButtonFiredResponse -= OnAnswerBFired;
            m_AnswerButtonC.ButtonFiredResponse -= OnAnswerCFired;
            m_CloseButton.ButtonFiredResponse -= OnCloseButtonFired;

            base.OnViewClosed();

            // Called once the gate is gone, so the opener acts on its own view again.
            if (m_OnClosed != null)
            {
                m_OnClosed(m_Result);
            }
        }
        #endregion

        #region Private Functions
        /// <summary>
        /// "What is a x b?" with the product and two near misses.
        /// </summary>
        private string CreateMathChallenge()
        {
            // Random.Range with ints excludes the maximum, so a and b run from 3 to 9. Example: a
            // = 4 and b = 7 give 28, with wrong answers 32 (28 + 4) and 21 (28 - 7). Because a and
            // b are positive, the three answers always differ.
            int a = UnityEngine.Random.Range(MIN_FACTOR, MAX_FACTOR);
            int b = UnityEngine.Random.Range(MIN_FACTOR, MAX_FACTOR);
            int product = a * b;
            SetAnswers(product.ToString(), (product + a).ToString(), (product - b).ToString());
            return string.Format(Localize(MATH_QUESTION_KEY), a, b);
        }

        /// <summary>
        /// "Tap the shape" among three different shapes.
        /// </summary>
        private string CreateShapeChallenge()
        {
            // Works on a copy, so picks can be removed without touching the static array. Removing
            // each pick keeps the three shapes distinct.
            List<string> shapes = new List<string>(SHAPE_KEYS);
            string[] picked = new string[3];

            for (int i = 0; i < picked.Length; i++)
            {
                int index = UnityEngine.Random.Range(0, shapes.Count);
                picked[i] = Localize(shapes[index]);
                shapes.RemoveAt(index);
            }

            SetAnswers(picked[0], picked[1], picked[2]);
            // The first pick is both the right answer and the shape named in the question.
            return string.Format(Localize(SHAPE_QUESTION_KEY), picked[0]);
        }

        /// <summary>
        /// Puts the right answer on a random button and the wrong ones on the others.
        /// </summary>
        private void SetAnswers(string rightAnswer, string wrongAnswer1, string wrongAnswer2)
        {
            // The wrong answers follow the right one around the three slots. Example:
            // m_CorrectAnswer = 2 puts wrongAnswer1 at 0 and wrongAnswer2 at 1.
            m_CorrectAnswer = UnityEngine.Random.Range(0, m_Answers.Length);
            m_Answers[m_CorrectAnswer] = rightAnswer;
            m_Answers[(m_CorrectAnswer + 1) % m_Answers.Length] = wrongAnswer1;
            m_Answers[(m_CorrectAnswer + 2) % m_Answers.Length] = wrongAnswer2;
        }

        private void OnAnswerAFired()
        {
            Answer(0);
        }

        private void OnAnswerBFired()
        {
            Answer(1);
        }

        private void OnAnswerCFired()
        {
            Answer(2);
        }

        private void OnCloseButtonFired()
        {
            Finish(AgeGateView.eAgeGateResult.CANCELLED);
        }

        private void Answer(int index)
        {
            // The button index matches the m_Answers slot its text came from.
            Finish(index == m_CorrectAnswer ? AgeGateView.eAgeGateResult.SUCCESS : AgeGateView.eAgeGateResult.FAILED);
        }

        private void Finish(AgeGateView.eAgeGateResult result)
        {
            // Only the first answer or close press counts, so a second tap while the gate closes
            // cannot change the result or trigger another action.
            if (m_HasAnswered)
            {
                return;
            }

            m_HasAnswered = true;
            m_Result = result;

            Dictionary<string, object> parameters = new Dictionary<string, object>();
            parameters.Add(AgeGateView.RESULT_KEY, result);
            // FAILED and CANCELLED share the close action, so only the RESULT_KEY value tells them
            // apart.
            FlowManager.Instance.TriggerAction(result == AgeGateView.eAgeGateResult.SUCCESS ? AgeGateView.SUCCESS_ACTION_KEY : AgeGateView.CLOSE_ACTION_KEY, parameters);
        }

        private static string Localize(string key)
        {
            return LocalizationManager.Instance.GetLocalizedString(key);
        }
        #endregion
    }
}
