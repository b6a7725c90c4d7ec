/*
 * Holds the settings for an IFC import. These cover what to read (database use, property sets,
 * IfcSpace), plus precision, deflection, fuzzy-factor, boolean, topology and unify options, which
 * come in Geometry and Feature pairs, and quantity rules for fasteners and plates. The constructor
 * sets appendFile, createLink and rebuildBvhAndUploadToGpu, then runs SetDefaults and
 * SetDefaultsAdvanced, which supply the remaining starting values. CopyParametersFrom and
 * CreateDeepCopy transfer the same fixed list of settings. Both leave out appendFile, createLink,
 * rebuildBvhAndUploadToGpu, additionalProgresString and the fastener and plate rules.
 */
using daltaRio;
using System.CodeDom.Compiler;

namespace ViewerXbimInterface
{
   public class IfcImportOptions
   {
      /// <summary>
      /// appendFile and createLink start false and rebuildBvhAndUploadToGpu starts true. The two
      /// SetDefaults calls that follow fill the rest. additionalProgresString and the fastener and
      /// plate properties keep their type defaults: null, zero, or the enum's zero value.
      /// </summary>
      public IfcImportOptions()
      {
         appendFile = false;
         createLink = false;
         rebuildBvhAndUploadToGpu = true;

         SetDefaults();
         SetDefaultsAdvanced();
      }

      /// <summary>
      /// Overwrites this instance field by field from theSource. appendFile, createLink,
      /// rebuildBvhAndUploadToGpu, additionalProgresString and the fastener and plate settings keep
      /// the target's current values. A null theSource throws NullReferenceException at the first
      /// assignment.
      /// </summary>
      public void CopyParametersFrom(IfcImportOptions theSource)
      {
         useDatabase = theSource.useDatabase;
         extractPropertySets = theSource.extractPropertySets;
         importIfcSpace = theSource.importIfcSpace;

         ignoreIfcSweptDiskSolidParams = theSource.ignoreIfcSweptDiskSolidParams;

         precisionModeGeometry = theSource.precisionModeGeometry;
         precisionModeFeature = theSource.precisionModeFeature;
         CustomPrecisionGeometry = theSource.CustomPrecisionGeometry;
         CustomPrecisionFeature = theSource.CustomPrecisionFeature;
         LinearDeflection = theSource.LinearDeflection;
         AngularDeflection = theSource.AngularDeflection;

         RebarAndRailingAngularDeflection = theSource.RebarAndRailingAngularDeflection;

         FuzzyFactorGeometry = theSource.FuzzyFactorGeometry;
         FuzzyFactorFeature = theSource.FuzzyFactorFeature;
         BooleanOperationModeGeometry = theSource.BooleanOperationModeGeometry;
         BooleanOperationModeFeature = theSource.BooleanOperationModeFeature;
         CheckTopologyGeometry = theSource.CheckTopologyGeometry;
         CheckTopologyFeature = theSource.CheckTopologyFeature;
         UnifyGeometry = theSource.UnifyGeometry;
         UnifyFeature = theSource.UnifyFeature;

         ProcessOpenings = theSource.ProcessOpenings;
         AllowAdditionalOffset = theSource.AllowAdditionalOffset;
         AllowSuitablePrecisionToBeSet = theSource.AllowSuitablePrecisionToBeSet;
         TryToUseMultiThreadingButFallbackIfError = theSource.TryToUseMultiThreadingButFallbackIfError;
      }

      /// <summary>
      /// Builds a fresh instance through the constructor, so the defaults run first. Only the
      /// settings CopyParametersFrom handles are then replaced with this object's values. The rest
      /// come out as the constructor leaves them; for example, appendFile is false in the copy even
      /// if it is true here. Every member is a string, bool, double or enum, so the copy holds no
      /// reference to mutable state of this object.
      /// </summary>
      public IfcImportOptions CreateDeepCopy()
      {
         var importOptionsDeepCopy = new IfcImportOptions();

         importOptionsDeepCopy.useDatabase = useDatabase;
         importOptionsDeepCopy.extractPropertySets = extractPropertySets;
         importOptionsDeepCopy.importIfcSpace = importIfcSpace;

         importOptionsDeepCopy.ignoreIfcSweptDiskSolidParams = ignoreIfcSweptDiskSolidParams;

         importOptionsDeepCopy.precisionModeGeometry = precisionModeGeometry;
         importOptionsDeepCopy.precisionModeFeature = precisionModeFeature;
         importOptionsDeepCopy.CustomPrecisionGeometry = CustomPrecisionGeometry;
         importOptionsDeepCopy.CustomPrecisionFeature = CustomPrecisionFeature;
         importOptionsDeepCopy.LinearDeflection = LinearDeflection;
         importOptionsDeepCopy.AngularDeflection = AngularDeflection;

         importOptionsDeepCopy.RebarAndRailingAngularDeflection = RebarAndRailingAngularDeflection;

         importOptionsDeepCopy.FuzzyFactorGeometry = FuzzyFactorGeometry;
         importOptionsDeepCopy.FuzzyFactorFeature = FuzzyFactorFeature;
         importOptionsDeepCopy.BooleanOperationModeGeometry = BooleanOperationModeGeometry;
         importOptionsDeepCopy.BooleanOperationModeFeature = BooleanOperationModeFeature;
         importOptionsDeepCopy.CheckTopologyGeometry = CheckTopologyGeometry;
         importOptionsDeepCopy.CheckTopologyFeature = CheckTopologyFeature;
         importOptionsDeepCopy.UnifyGeometry = UnifyGeometry;
         importOptionsDeepCopy.UnifyFeature = UnifyFeature;

         importOptionsDeepCopy.ProcessOpenings = ProcessOpenings;
         importOptionsDeepCopy.AllowAdditionalOffset = AllowAdditionalOffset;
         importOptionsDeepCopy.AllowSuitablePrecisionToBeSet = AllowSuitablePrecisionToBeSet;
         importOptionsDeepCopy.TryToUseMultiThreadingButFallbackIfError = TryToUseMultiThreadingButFallbackIfError;

         return importOptionsDeepCopy;
      }

      /// <summary>
      /// Resets only the basic switches and leaves precision and boolean settings untouched, so a
      /// full reset needs SetDefaultsAdvanced as well.
      /// </summary>
      public void SetDefaults()
      {
         useDatabase = false;
         extractPropertySets = true;
         importIfcSpace = false;

         ignoreIfcSweptDiskSolidParams = false;

         ProcessOpenings = false;
         AllowAdditionalOffset = true;
         AllowSuitablePrecisionToBeSet = true;
         TryToUseMultiThreadingButFallbackIfError = true;
      }

      /// <summary>
      /// Resets precision mode, custom precision, deflections, fuzzy factors, boolean mode,
      /// topology check and unify for both the Geometry and Feature variants. It leaves the basic
      /// switches and appendFile, createLink and rebuildBvhAndUploadToGpu alone.
      /// </summary>
      public void SetDefaultsAdvanced()
      {
         precisionModeGeometry = PrecisionMode.FilePrecision;
         precisionModeFeature = PrecisionMode.FilePrecision;

         CustomPrecisionGeometry = 0.035;
         CustomPrecisionFeature = 0.035;

         LinearDeflection = 5.0;
         AngularDeflection = 1.0;

         RebarAndRailingAngularDeflection = 1.5;

         FuzzyFactorGeometry = 6.0;
         FuzzyFactorFeature = 6.0;

         BooleanOperationModeGeometry = BooleanOperationMode.Multiple;
         BooleanOperationModeFeature = BooleanOperationMode.Multiple;

         CheckTopologyGeometry = false;
         CheckTopologyFeature = false;

         UnifyGeometry = false;
         UnifyFeature = false;
      }

      /// <summary>
      /// The DefaultValue attributes here are metadata for designers and serializers that read
      /// them. They never assign a value, so the starting values come only from the constructor and
      /// the SetDefaults methods.
      /// </summary>
      [System.ComponentModel.DefaultValue(" (X/Y)")]
      public string additionalProgresString { get; set; }

      [System.ComponentModel.DefaultValue(false)]
      public bool useDatabase { get; set; }

      [System.ComponentModel.DefaultValue(false)]
      public bool appendFile { get; set; }

      [System.ComponentModel.DefaultValue(false)]
      public bool createLink { get; set; }

      [System.ComponentModel.DefaultValue(true)]
      public bool extractPropertySets { get; set; }

      [System.ComponentModel.DefaultValue(false)]
      public bool importIfcSpace { get; set; }

      [System.ComponentModel.DefaultValue(true)]
      public bool rebuildBvhAndUploadToGpu { get; set; }

      [System.ComponentModel.DefaultValue(PrecisionMode.FilePrecision)]
      public PrecisionMode precisionModeGeometry { get; set; }

      [System.ComponentModel.DefaultValue(PrecisionMode.FilePrecision)]
      public PrecisionMode precisionModeFeature { get; set; }

      [System.ComponentModel.DefaultValue(0.030)]
      public double CustomPrecisionGeometry { get; set; }

      [System.ComponentModel.DefaultValue(0.030)]
      public double CustomPrecisionFeature { get; set; }

      [System.ComponentModel.DefaultValue(5.0)]
      public double LinearDeflection { get; set; }

      [System.ComponentModel.DefaultValue(0.5)]
      public double AngularDeflection { get; set; }

      [System.ComponentModel.DefaultValue(1.5)]
      public double RebarAndRailingAngularDeflection { get; set; }

      [System.ComponentModel.DefaultValue(6.0)]
      public double FuzzyFactorGeometry { get; set; }

      [System.ComponentModel.DefaultValue(6.0)]
      public double FuzzyFactorFeature { get; set; }

      [System.ComponentModel.DefaultValue(BooleanOperationMode.Multiple)]
      public BooleanOperationMode BooleanOperationModeGeometry { get; set; }

      [System.ComponentModel.DefaultValue(BooleanOperationMode.Multiple)]
      public BooleanOperationMode BooleanOperationModeFeature { get; set; }

      [System.ComponentModel.DefaultValue(true)]
      public bool CheckTopologyGeometry { get; set; }

      [System.ComponentModel.DefaultValue(true)]
      public bool CheckTopologyFeature { get; set; }

      [System.ComponentModel.DefaultValue(true)]
      public bool UnifyGeometry { get; set; }

      [System.ComponentModel.DefaultValue(true)]
      public bool UnifyFeature { get; set; }

      [System.ComponentModel.DefaultValue(true)]
      public bool ignoreIfcSweptDiskSolidParams { get; set; }

      [System.ComponentModel.DefaultValue(false)]
      public bool ProcessOpenings { get; set; }

      [System.ComponentModel.DefaultValue(true)]
      public bool AllowAdditionalOffset { get; set; }

      [System.ComponentModel.DefaultValue(true)]
      public bool AllowSuitablePrecisionToBeSet { get; set; }

      [System.ComponentModel.DefaultValue(true)]
      public bool TryToUseMultiThreadingButFallbackIfError { get; set; }

      /// <summary>
      /// Neither the constructor nor the copy methods touch the fastener and plate settings, so
      /// they stay at their type defaults until a caller assigns them.
      /// </summary>
      [System.ComponentModel.DefaultValue(QuantityCalcMode.NeverCalc)]
      public QuantityCalcMode FastenerCalcMode { get; set; }

      [System.ComponentModel.DefaultValue(1.0)]
      public double FastenerVolumeThreshold { get; set; }

      [System.ComponentModel.DefaultValue(QuantityCalcMode.CalcIfAboveAreaOrVolumeThreshold)]
      public QuantityCalcMode PlateCalcMode { get; set; }

      /// <summary>
      /// The attribute combines two flags with |, so PlateCalcFlags can hold several conditions at
      /// once.
      /// </summary>
      [System.ComponentModel.DefaultValue(QuantityCalcFlags.CalcIfAboveAreaThreshold | QuantityCalcFlags.CalcIfPartOfCurtainWall)]
      public QuantityCalcFlags PlateCalcFlags { get; set; }

      [System.ComponentModel.DefaultValue(0.0625)]
      public double PlateAreaThreshold { get; set; }
   };
}
