unit System.T;

interface

type
  TObject = System.Object;

implementation

end.
