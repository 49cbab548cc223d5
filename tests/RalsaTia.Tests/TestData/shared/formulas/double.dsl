[novaformula]
// shared formula: the shared operator Twice plus one
def infos_base
Name:DoubleContrast
ReturnType:UShort
ReturnValueRoute:gamma/Doubled
end
def params
op:Operator,Twice
end
def func
RESULT = op + 1
end
