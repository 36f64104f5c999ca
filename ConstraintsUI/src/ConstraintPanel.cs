/*
 * Base for panels that show one constraint. It keeps only the document serial number and the
 * constraint id, and it rereads the constraint from the document on every refresh or edit.
 * Subclasses render through ConstraintToUi and write edits through UpdateConstraint. SetConstraint
 * must run first, because until then the id is Guid.Empty.
 */
using System;
using ConstraintsUI.ConstraintsSDK;
using Rhino;

namespace ConstraintsUI
{
  public abstract class ConstraintPanel : ConstraintPanelBase
  {
    private Guid constraintId = Guid.Empty;
    private uint docSerialNumber;

    public void SetConstraint(Constraint constraint)
    {
      docSerialNumber = constraint.DocSerialNumber;
      constraintId = constraint.Id;
      ConstraintToUi(constraint);
    }

    public override void Refresh()
    {
      var constraints = new DocumentConstraints(docSerialNumber);
      var constraint = constraints.ConstraintFromId(constraintId);
      SetConstraint(constraint);
    }

    protected abstract void ConstraintToUi(Constraint constraint);

    protected bool UpdateConstraint<T>(Action<T> action) where T : Constraint
    {
      var doc = RhinoDoc.FromRuntimeSerialNumber(docSerialNumber);

      var documentConstraints = new DocumentConstraints(docSerialNumber);

      // Get the currently shown constraint
      var constraint = documentConstraints.ConstraintFromId(constraintId);

      var genericConstraint = constraint as T;

      // Nothing is changed and false is returned when the id no longer yields a constraint of type
      // T, the document is gone, or the constraint's Constraints property is null.
      if (genericConstraint != null && doc != null && constraint.Constraints != null)
      {
        var eventId = doc.BeginUndoRecord("Constraint modification");

        documentConstraints.AddUndo();

        // Run the lambda, which modifies the constraint that was passed in
        action(genericConstraint);

        // Solve any other constraints
        constraint.Constraints.Solve();

        doc.EndUndoRecord(eventId);

        return true;
      }

      return false;
    }
  }
}
