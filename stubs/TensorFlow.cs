// Stand-in for the on-device model plug-in: records the model and labels it was asked to load; its guesses come back through GameEvents.SendDrawGuessEvent.
namespace TensorFlow
{
    public static class TensorModel
    {
        public static string ModelPath { get; private set; }
        public static string LabelsPath { get; private set; }

        public static void loadModel(string model, string labels)
        {
            ModelPath = model;
            LabelsPath = labels;
        }
    }
}
