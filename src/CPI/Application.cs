namespace QuariNex.Components.Model.CPI
{
  using System;

  /// <summary>
  /// Diese Klasse wird herangezogen um den aktuellen Status eines 
  /// Loading-Prozesses zu definieren, der an den Loading-Plugin entweder
  /// zum abholen auf Anfrage des LoadingPlugins bereicht gestellt wird
  /// oder über das Event OnProcessingCpiFiles geliefert wird.
  /// </summary>
  public class ReadingCpiFilesProcessArgs
  {
    /// <summary>
    /// Status des Prozesses
    /// </summary>
    public enum State
    {
      /// <summary>
      /// No operation (Default)
      /// </summary>
      Pending,

      /// <summary>
      /// CPI-Dateien werden gelesen
      /// </summary>
      ReadingCpiXmlFiles,

      /// <summary>
      /// IGeometryModell wird aufgebaut
      /// </summary>
      CreatingGeometryModel,

      /// <summary>
      /// IBuildingModell wird aufgebaut
      /// </summary>
      CreatingBuildingModel
    }

    /// <summary>
    /// Anzahlt der Files, die zu laden sind
    /// </summary>
    public int MaxFiles { get; set; }

    /// <summary>
    /// Index des aktuellen Files
    /// </summary>
    public int FileNo { get; set; }

    /// <summary>
    /// Dateiname des aktuellen Files
    /// </summary>
    public string CurrentFile { get; set; }

    /// <summary>
    /// Aktueller Status (ProcessState.State.Pending, ..)
    /// </summary>
    public ReadingCpiFilesProcessArgs.State ProcessState { get; set; }

    /// <summary>
    /// Initialisiert die Instanz von <see cref="ReadingCpiFilesProcessArgs"/>
    /// </summary>
    public ReadingCpiFilesProcessArgs()
    {
      // The defaults describe a process that has not started yet: no files, an empty name rather
      // than null, and the Pending state.
      MaxFiles = 0;
      FileNo = 0;
      CurrentFile = string.Empty;
      ProcessState = State.Pending;
    }
  }

  /// <summary>
  /// Carries only a message, with no inner exception or file details.
  /// </summary>
  public class ParsingCpiFileException : Exception
  {
    public ParsingCpiFileException(string message)
      : base(message)
    { }
  }
}
