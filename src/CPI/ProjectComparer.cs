/*
 * Compares two Project instances by the keys of their CoreModelCpiObject dictionaries. It sorts
 * object IDs into deleted, new and changed sets, and also records changed component types and, per
 * object, the names of changed properties. All work runs from the constructor. CompareProjects
 * walks the first project: keys missing from the second are recorded as deleted, and shared keys
 * go through CompareCpiObjects for structure and geometry and CompareCpiObjectProperties for
 * properties. A second pass records keys that appear only in the second project as new. The
 * results sit in private collections exposed as enumerations, so they are complete once
 * construction returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.Util;
using QuariNex.Components.Util.Geometry3D;
using QuariNex.Components.Util.Geometry2D;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.Geometry2D;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.Model.ClashDetection;

namespace QuariNex.Components.Model.CPI
{
    public class ProjectComparer
    {
        /// <summary>
        /// The comparison runs eagerly here. An empty propertySet means every property name is
        /// compared. A null project leaves every result set empty.
        /// </summary>
        public ProjectComparer(Project firstProject,Project secondProject, HashSet<string> propertySet)
        {
            CompareProjects(firstProject, secondProject, propertySet);
        }

        #region public members
        public IEnumerable<string> NewElements
        {
            get { return _newGeoElements; }
        }

        public IEnumerable<string> DeletedElements
        {
            get { return _deletedGeoElements; }
        }

        /// <summary>
        /// These are IDs present in both projects whose runtime type, name, container child counts
        /// or 3D vertex positions differ.
        /// </summary>
        public IEnumerable<string> ChangedElements
        {
            get { return _changedGeoElements; }
        }


        /// <summary>
        /// These are ObjID values of cpiComponentType properties that exist in the first project
        /// but not in the second.
        /// </summary>
        public IEnumerable<string> ChangedCompTypes
        {
            get { return _changedCompTypes; }
        }

        public IEnumerable<string> ChangedAttributeObjects
        {
            get { return _changedAttributesDict.Keys; }
        }

        /// <summary>
        /// Maps an object ID to the names of its properties whose value, unit or data type text
        /// differs between the projects.
        /// </summary>
        public IEnumerable<KeyValuePair<string, List<string>>> ChangedAttributes
        {
            get { return _changedAttributesDict; }
        }
        #endregion

        #region private members
        /// <summary>
        /// Sets drop duplicate IDs, so an object flagged by more than one check is listed once.
        /// </summary>
        private HashSet<string> _newGeoElements = new HashSet<string>();
        private HashSet<string> _deletedGeoElements = new HashSet<string>();
        private HashSet<string> _changedGeoElements = new HashSet<string>();
        private HashSet<string> _changedCompTypes = new HashSet<string>();
        private Dictionary<string, List<string>> _changedAttributesDict = new Dictionary<string, List<string>>();

        /// <summary>
        /// Shared keys are compared in the first pass. The second pass only looks for keys unknown
        /// to the first project, so objects are not compared twice.
        /// </summary>
        private void CompareProjects(Project firstProject, Project secondProject, HashSet<string> propertySet)
        {
            if (firstProject == null || secondProject == null)
                return;

            // iterate over cpi objects of first project
            foreach (KeyValuePair<string, CpiObject> pair in firstProject.CoreModelCpiObject)
            {
                if (!secondProject.CoreModelCpiObject.ContainsKey(pair.Key))
                {
                    _deletedGeoElements.Add(pair.Key);
                }
                else
                {
                    CompareCpiObjects(pair.Value, secondProject.CoreModelCpiObject[pair.Key]);
                    CompareCpiObjectProperties(firstProject, secondProject, pair.Key, propertySet);
                }
            }

            // iterate over cpi objects of second project ( to get new elements )
            foreach (KeyValuePair<string, CpiObject> pair in secondProject.CoreModelCpiObject)
            {
                if (!firstProject.CoreModelCpiObject.ContainsKey(pair.Key))
                {
                    _newGeoElements.Add(pair.Key);
                }
            }
        }

        /// <summary>
        /// Type and name are checked first. Because both objects then share one runtime type, each
        /// as-cast below yields either two nulls or two instances. The first Check method that
        /// returns true ends the chain, so each object is judged by one category only.
        /// </summary>
        private void CompareCpiObjects(CpiObject firstObject, CpiObject secondObject)
        {
            if (firstObject.GetType() != secondObject.GetType())
            {
                _changedGeoElements.Add(firstObject.ID);
                return;
            }
            if (firstObject.Name != secondObject.Name)
            {
                _changedGeoElements.Add(firstObject.ID);
                return;
            }

            if (CheckContainerObjects(firstObject as Container, secondObject as Container))
                return;

            if (CheckObject3dObjects(firstObject as Object3D, secondObject as Object3D))
                return;

            if (CheckObject2dObjects(firstObject as Object2D, secondObject as Object2D))
                return;

            CheckGenericObjects(firstObject as IGenericObject, secondObject as IGenericObject);
        }

        /// <summary>
        /// Property dictionaries are fetched per object ID from each project and matched by
        /// property name.
        /// </summary>
        private void CompareCpiObjectProperties(Project firstProject, Project secondProject, string objID, HashSet<string> propertySet)
        {
            if (firstProject == null || secondProject == null || objID == null)
                return;
            
            Dictionary<string, IProperty> firstPropsDict = firstProject.GetPropertiesDictionary(objID);
            Dictionary<string, IProperty> secondPropsDict = secondProject.GetPropertiesDictionary(objID);

            // iterate over properties of first project
            foreach (KeyValuePair<string, IProperty> pair in firstPropsDict)
            {
                // A property is considered only if its name is in propertySet, or if the set is
                // empty.
                if (propertySet.Contains(pair.Key) || propertySet.Count == 0)
                {
                    if (!secondPropsDict.ContainsKey(pair.Key))// there isn't the corresponding property in the second project
                    {
                        IProperty property = pair.Value;
                        // A property missing from the second project is recorded only when it is
                        // the component type property. Other missing properties leave no trace.
                        if(PropertyIsComponentType(property))
                            _changedCompTypes.Add(property.ObjID);
                    }
                    else// there is the corresponding property in the second project
                    {
                        CompareProperties(pair.Value, secondPropsDict[pair.Key]);
                    }
                } 
            }

            // iterate over properties of second project ( to get new elements )
            foreach (KeyValuePair<string, IProperty> pair in secondPropsDict)
            {
                if (propertySet.Contains(pair.Key) || propertySet.Count == 0)
                {
                    if (!firstPropsDict.ContainsKey(pair.Key))
                    {
                        IProperty property = pair.Value;
                        PropertyIsComponentType(property);
                    }
                }
            }
        }

        /// <summary>
        /// Values are compared by their ToString text. For example, 2.5 and 2.50 stored as strings
        /// differ. If either side of an aspect is null, that aspect is skipped and counts as equal.
        /// </summary>
        private void CompareProperties(IProperty firstProperty, IProperty secondProperty)
        {
            if (firstProperty == null || secondProperty == null)
                return;
            bool attributesEqual = true;

            // First we compare the actual values
            if(firstProperty.Value != null && secondProperty.Value != null)
                attributesEqual &= (firstProperty.Value.ToString() == secondProperty.Value.ToString());

            if (firstProperty.Unit != null && secondProperty.Unit != null)
                attributesEqual &= (firstProperty.Unit.ToString() == secondProperty.Unit.ToString());

            if(firstProperty.DataType != null && secondProperty.DataType != null)
                attributesEqual &= (firstProperty.DataType.ToString() == secondProperty.DataType.ToString());

            if(! attributesEqual)
                AddChangedAttribute(firstProperty.ObjID, firstProperty.Name);
        }

        /// <summary>
        /// Collects changed property names under their object ID. A null or empty ID is ignored.
        /// </summary>
        private void AddChangedAttribute(string objectID, string propertyName)
        {
            if (string.IsNullOrEmpty(objectID))
                return;
            List<string> propList;
            // TryGetValue leaves propList null when the ID has no entry yet, which selects the
            // branch that creates the list.
            _changedAttributesDict.TryGetValue(objectID, out propList);
            if (propList != null)
                propList.Add(propertyName);
            else
            {
                propList = new List<string>();
                propList.Add(propertyName);
                _changedAttributesDict.Add(objectID, propList);
            }
        }

        /// <summary>
        /// Child counts are compared in a fixed order, and the first mismatch flags the container.
        /// For example, 3 child containers against 4 flags it before the 3D counts are read.
        /// Whenever both objects are containers this returns true, so the later checks never run
        /// for them.
        /// </summary>
        private bool CheckContainerObjects(Container firstContainer, Container secondContainer)
        {
            // Both are not containers or one is null
            if(firstContainer == null || secondContainer == null)
                return false;

            if(firstContainer.CountContainers() != secondContainer.CountContainers())
            {
                _changedGeoElements.Add(firstContainer.ID);
                return true;
            }

            if(firstContainer.CountObjects3D() != secondContainer.CountObjects3D())
            {
                _changedGeoElements.Add(firstContainer.ID);
                return true;
            }

            if(firstContainer.CountObjects2D() != secondContainer.CountObjects2D())
            {
                _changedGeoElements.Add(firstContainer.ID);
                return true;
            }

            if(firstContainer.CountGenericObjects() != secondContainer.CountGenericObjects())
            {
                _changedGeoElements.Add(firstContainer.ID);
                return true;
            }

            return true;
        }

        private bool CheckObject3dObjects(Object3D firstObject3d, Object3D secondObject3d)
        {
            if(firstObject3d == null || secondObject3d == null)
                return false;

            // check fast if there is a change in the geometry
            if(firstObject3d.VerticesCount != secondObject3d.VerticesCount)
            {
                _changedGeoElements.Add(firstObject3d.ID);
                return true;
            }

            // The octree holds the second object's vertices and uses the point tolerance, so
            // coordinates within Eps.Point of each other match.
            double eps = Eps.Point;
            Octree octree = new Octree(eps,6);
            Geometry3D.Vertex vertex;
            foreach (IVertex cpiVertex in secondObject3d.Vertices)
            {
                // Entries that are not Geometry3D.Vertex are skipped, both here and in the loop
                // over the first object.
                vertex = cpiVertex as Geometry3D.Vertex;
                if(vertex != null)
                    octree.Insert(vertex);
            }
            // Each vertex of the first object is looked up in the second object's octree, and the
            // first miss flags the object and stops the loop. For example, two 8-vertex meshes
            // where one vertex moved beyond tolerance give a null Find and are flagged.
            foreach (IVertex cpiVertex in firstObject3d.Vertices)
            {
                vertex = cpiVertex as Geometry3D.Vertex;
                if(vertex != null)
                    if(octree.Find(vertex) == null)
                    {
                        // Couldn't find a certain vertex from the first object, so there is a change
                        _changedGeoElements.Add(firstObject3d.ID);
                        break;
                    }
            }

            return true;
        }

        /// <summary>
        /// Two 2D objects return true without comparing geometry, so they can only be flagged by
        /// the earlier type or name checks.
        /// </summary>
        private bool CheckObject2dObjects(Object2D firstObject2d, Object2D secondObject2d)
        {
            if(firstObject2d == null || secondObject2d == null)
                return false;

            return true;
        }

        private bool CheckGenericObjects(IGenericObject iFirstGenericObject, IGenericObject iSecondGenericObject)
        {
            if(iFirstGenericObject == null || iSecondGenericObject == null)
                return false;

            return true;
        }

        /// <summary>
        /// A property counts as the component type when its name equals this literal exactly. A
        /// null property is never one.
        /// </summary>
        private bool PropertyIsComponentType(IProperty property)
        {
            if(property == null)
                return false;
            return property.Name == "cpiComponentType";
        }
        #endregion
    }
}
